/*
 * A paged help popup. Show pauses the game, caches its child widgets on first use, resets to page
 * one and scales the popup up from zero over half a second, enabling the component when the tween
 * ends. Once enabled, FixedUpdate swings the Left and Right arrows in opposite directions and
 * Update closes on Escape. OnClick dispatches on the name of the widget last hit, wrapping pages
 * both ways and keeping the detail, icon and title animations and the page label on one frame
 * index.
 */
using UnityEngine;
using System.Collections.Generic;
using NorvaDex.Utils;

public class AllHelp : BasePopupUI
{
	private UISpriteAnimation detail;
	private UISpriteAnimation icon;
	private UISpriteAnimation title;
	private UILabel page;
	private Transform leftBtn;
	private Transform rightBtn;
	private float leftOriginX, rightOriginX;

	private static Dictionary<string, int> gl;

	private float btnMoveX = 0.6f;

	private void Update()
	{
		// Escape (the Android back key) closes the popup; a key counts for one frame, so it is
		// read each frame.
		if(Input.GetKeyDown(KeyCode.Escape)){
			Hide();
		}
	}

	private void FixedUpdate()
	{
		Vector3 lPos = leftBtn.localPosition;
		Vector3 rPos = rightBtn.localPosition;
		// The arrows swing within 15 units of their starting x, moving btnMoveX (0.6) each fixed
		// step. On passing either limit both are clamped and the direction flips, so the two move
		// as mirror images.
		if(lPos.x > leftOriginX + 15){
			lPos.x = leftOriginX + 15;
			rPos.x = rightOriginX - 15;
			
			btnMoveX = -btnMoveX;
		}
		else if(lPos.x < leftOriginX - 15){
			lPos.x = leftOriginX - 15;
			rPos.x = rightOriginX + 15;
			
			btnMoveX = -btnMoveX;
		}
		
		lPos.x += btnMoveX;
		rPos.x -= btnMoveX;
		
		leftBtn.localPosition = lPos;
		rightBtn.localPosition = rPos;
	}
	
	public override void Show()
	{
		// Show is ignored if the popup is already active, while the player car is dying, or while
		// the root UIPanel holds any widgets.
		if(CommonUtil.GetActive(gameObject) || PlayerCar.dying){
			return;
		}

		if(HasUIShow()){
			return;
		}

		if(Game.instance != null){
			Game.instance.pause(false);
		}

		Transform trans = transform;
		// The lookups run only once, since a null detail marks the first Show. The arrow origins
		// recorded here are the centres that FixedUpdate swings around.
		if(detail == null ){
			detail = trans.Find("Detail").GetComponent<UISpriteAnimation>();
			detail.RebuildSpriteList();
			icon = trans.Find("Icon").GetComponent<UISpriteAnimation>();
			icon.RebuildSpriteList();
			title = trans.Find("Title").GetComponent<UISpriteAnimation>();
			page = trans.Find("Page").GetComponent<UILabel>();
				
			leftBtn = trans.Find("Left");
			leftOriginX = leftBtn.localPosition.x;
			rightBtn = trans.Find("Right");
			rightOriginX = rightBtn.localPosition.x;
		}

		// 设置序列帧索引
		detail.gotoAndStop(0);
		detail.transform.localScale = Global.HELP_SCALE;
		icon.gotoAndStop(Global.HELP_ICON_FRAME[0]);
		title.gotoAndStop(0);
		// The page count comes from the detail animation's frame count, so 5 frames shows 1/5.
		page.text = "1/" + detail.frames;

		base.Show();

		Vector3 scale = icon.transform.localScale;
		trans.localScale = Vector3.zero;
		// base.Show leaves the component disabled, so Update and FixedUpdate start only after the
		// scale-in tween completes.
		trans.scaleTo(0.5f, Vector3.one).setOnCompleteHandler((c) => {
			enabled = true;
		});
	}
	
	public override void Hide()
	{
		// On the first Hide call firstHide is still true, because BasePopupUI.Hide clears it only
		// afterwards. The game resumes with true only when both camera flags are set.
		if(!firstHide && Game.instance != null){
			if(Game.camComplete && Game.camUped){
				Game.instance.resume(true);
			}
			else{
				Game.instance.resume(false);
			}
		}
		base.Hide();
	}

	public void OnClick()
	{
		SoundManager.PlaySound((int)Global.GAME_SOUND.Click);
		string btnName = UICamera.lastHit.transform.name;
		switch(btnName){
			case "Close":
				Hide();
				break;
			case "Left":
				// Left wraps backwards, so with 5 frames it goes from frame 0 to frame 4 and shows
				// 5/5.
				int frame = detail.currentFrame - 1;
				if(frame < 0){
					frame = detail.frames - 1;
				}
				
				detail.gotoAndStop(frame);
				icon.gotoAndStop(Global.HELP_ICON_FRAME[frame]);
				title.gotoAndStop(frame);
				page.text = (frame + 1) + "/" + detail.frames;
				
				detail.transform.localScale = Global.HELP_SCALE;
				break;
			case "Right":
				// Right wraps from the last frame back to 0. HELP_ICON_FRAME needs an entry for
				// each detail frame, because it is indexed by the page.
				frame = detail.currentFrame + 1;
				if(frame >= detail.frames){
					frame = 0;
				}
				
				detail.gotoAndStop(frame);
				icon.gotoAndStop(Global.HELP_ICON_FRAME[frame]);
				title.gotoAndStop(frame);
				page.text = (frame + 1) + "/" + detail.frames;
				
				detail.transform.localScale = Global.HELP_SCALE;
				break;
		}
	}
}
