/*
 * Starts an asynchronous load of EntrySceneName as soon as the object starts, leaving the
 * component disabled.
 */
using UnityEngine;

public class SplashYiDongMM : MonoBehaviour
{
	public float WaitTime = 2.5f;
	public float HideTime = 1;
	public string EntrySceneName = "MainMenu";

	private Vector3 originPosLogo, originPosLabel;

	private AsyncLoader loader;

	private float startTime;

	void Start()
	{
		enabled = false;

		loader = GetComponent<AsyncLoader>();
		loader.AsyncLoadLevel(EntrySceneName);
	}
}
