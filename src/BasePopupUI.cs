/*
 * Adds a dimming background and a shared root panel check to BaseUI popups. Show stops any
 * background tween and sets it to half alpha. Hide fades the background out and deactivates the
 * popup.
 */
using UnityEngine;
using NorvaDex.Utils;

public abstract class BasePopupUI : BaseUI
{
	public UISprite bg;
	protected bool firstHide = true;
	public float bgFadeOutTime = 0.3f;
	private System.Action onComplete;
	
	#region Function
	/// <summary>
	/// The field is static, so every popup shares the first root panel found, which is what
	/// HasUIShow reads.
	/// </summary>
	private static UIPanel root = null;
	void Start()
	{
		if(root == null){
			root = transform.root.GetComponent<UIPanel>();
		}
	}
	
	public override void Show()
	{
		if(bg != null){
			Go.killAllTweensWithTarget(bg);
			bg.alpha = 0.5f;
			CommonUtil.SetActiveSelf(bg.gameObject, true);
		}

		if(root == null){
			root = transform.root.GetComponent<UIPanel>();
		}

		base.Show();
	}
	
	
	void bgFadeOut(float time = 0, System.Action onComplete = null)
	{
		if(bg == null){
			return;
		}
		
		this.onComplete = onComplete;
		// The fade is shortened by 0.15 s, so the default 0.3 fades for 0.15 s, and any time of
		// 0.15 or less hides the background at once.
		time -= 0.15f;
		if(time > 0){
			Go.to(bg, time, new GoTweenConfig().floatProp("alpha", 0, false).onComplete(delegate(AbstractGoTween c) {
				CommonUtil.SetActiveSelf(bg.gameObject, false);
				if(onComplete != null){
					onComplete();
				}
			}));
		}
		else{
			CommonUtil.SetActiveSelf(bg.gameObject, false);
			if(onComplete != null){
				onComplete();
			}
		}
	}
	
	public override void Hide()
	{
		firstHide = false;
		if(!CommonUtil.GetActive(gameObject)){
			return;
		}

		bgFadeOut(bgFadeOutTime);

		base.Hide();
	}
	
	public static bool HasUIShow()
	{
		if(root == null){
			return false;
		}
		return root.widgets.size > 0;
	}

	#endregion
}
