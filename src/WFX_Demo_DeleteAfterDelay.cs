/*
 * Destroys its game object once delay seconds have passed.
 */
using UnityEngine;

public class WFX_Demo_DeleteAfterDelay : MonoBehaviour {

	public float delay = 1.0f;

    void Update () 
	{
		delay -= Time.deltaTime;
		if (delay < 0)
			Destroy(gameObject);
	}
}
