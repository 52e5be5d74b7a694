/*
 * Runs a splash that fades the first sprite, then animates the logo and label in. Update is
 * enabled only once that starts, and it begins an additive load of the entry scene after WaitTime
 * seconds of real time. When the load is done, every child sprite fades out over HideTime and the
 * root object is destroyed.
 */
using UnityEngine;
using NorvaDex.Utils;

/// <summary>
/// Fades Telecom to half alpha over 2 s, then shows the Taltetix logo and slides the label in from
/// 600 units right.
/// </summary>
public class SplashTelecom : MonoBehaviour
{
	public float WaitTime = 2.5f;
	public float HideTime = 1;
	public string EntrySceneName = "MainMenu";

	private Transform logo, label;

	private Vector3 originPosLogo, originPosLabel;

	private AsyncLoader loader;

	private float startTime;

	void Start()
	{
		enabled = false;
		Transform taltetix = transform.Find("Taltetix");
		CommonUtil.SetActiveRecursively (taltetix.gameObject, false);


		Go.to(transform.Find("Telecom").GetComponent<UISprite>(), 2f, new GoTweenConfig().floatProp("alpha", 0.5f))
			.setOnCompleteHandler(c =>
		{
			CommonUtil.SetActiveSelf(transform.Find("Telecom").gameObject, false);

			CommonUtil.SetActiveRecursively (taltetix.gameObject, true);
			logo = taltetix.Find("Logo");
			label = taltetix.Find("Label");

			Vector3 pos = originPosLogo = logo.localPosition;
			// The label's origin is stored before it is pushed 600 units right, so the elastic
			// tween can bring it back to its layout position.
			pos = originPosLabel = label.localPosition;
			pos.x += 600;
			label.localPosition = pos;

			UISprite sp = logo.GetComponent<UISprite>();
			sp.alpha = 0;
			Go.to(sp, 1f, new GoTweenConfig().floatProp("alpha", 1)
				.onComplete(d =>
					Go.to(label, .5f, new GoTweenConfig().localPosition(originPosLabel).setEaseType(GoEaseType.ElasticOut))));

			loader = GetComponent<AsyncLoader>();
			// Real time is used so the wait is measured from when this animation begins.
			startTime = Time.realtimeSinceStartup;
			enabled = true;
		});
	}

	void Update()
	{
		// 加载资源
		if (Time.realtimeSinceStartup - startTime >= WaitTime)
		{
			loader.AsyncLoadLevelAdditive(EntrySceneName);
			// Raising WaitTime to int.MaxValue keeps the load from being started again on later
			// frames.
			WaitTime = int.MaxValue;
			return;
		}

		// 加载完成
		if (loader.async != null && loader.async.isDone)
		{
			enabled = false;
			UISprite[] list = transform.GetComponentsInChildren<UISprite>();
			foreach (UISprite sp in list)
			{
				Go.to(sp, HideTime, new GoTweenConfig().floatProp("alpha", 0).onComplete(
					c => Destroy(gameObject.transform.root.gameObject)));
			}
		}
	}
}
