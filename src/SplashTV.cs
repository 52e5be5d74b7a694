/*
 * Splash sequence. It hides the tip sprite, and after 2.5 s fades the four sprites under Telecom
 * to transparent over 0.3 s. It then shows the tip and loads the entry scene 2 s later.
 */
using UnityEngine;
using NorvaDex.Utils;

public class SplashTV : MonoBehaviour
{ 
	public string entrySceneName = "MainMenu";

	void Start () {
		Transform trans = transform;
		UISprite tip = trans.Find("Tip").GetComponent<UISprite>();
		CommonUtil.SetActiveSelf(tip.gameObject, false);
		IceTimer.Start(2.5f,1,null,()=>{
			Transform telecom = trans.Find("Telecom");
			Go.to(telecom.Find("Bg").GetComponent<UISprite>(), .3f, new GoTweenConfig().floatProp("alpha", 0));
			Go.to(telecom.Find("Label1").GetComponent<UISprite>(), .3f, new GoTweenConfig().floatProp("alpha", 0));
			Go.to(telecom.Find("Label2").GetComponent<UISprite>(), .3f, new GoTweenConfig().floatProp("alpha", 0));
			// Only this last fade's completion continues the sequence; all four fades run for the
			// same 0.3 s.
			Go.to(telecom.Find("Label3").GetComponent<UISprite>(), .3f, new GoTweenConfig().floatProp("alpha", 0)).setOnCompleteHandler(c =>
			{
				CommonUtil.SetActiveSelf(tip.gameObject, true);
				IceTimer.Start(2,1,null,()=>{
					transform.GetComponent<AsyncLoader>().AsyncLoadLevel(entrySceneName);
				});
			});
		});
	}
}
