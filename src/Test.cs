/*
 * Drains the CdFrame sprite's fill from 1 to 0 over 3 s of fixed steps, then refills it, looping.
 */
using UnityEngine;
public class Test : MonoBehaviour
{
	private UISprite cd;
	private float cdCount;
	private float cdInterval;
	Transform trans;

	void Start () {
		cd = transform.Find("CdFrame").GetComponent<UISprite>();
		cd.fillAmount = 1f;
		// With a 0.02 s step this is 150 steps, each removing 1/150 of the fill.
		cdCount = 3f / Time.fixedDeltaTime;
		cdInterval = 1f / cdCount;
	}

	void FixedUpdate(){
		cd.fillAmount = cd.fillAmount - cdInterval;
		cdCount--;
		if (cd.fillAmount <= 0 || cdCount <= 0) {
			cdCount = 3f / Time.fixedDeltaTime;
			cd.fillAmount = 1f;
		}
	}
}
