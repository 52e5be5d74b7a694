/*
 * Runs the in-race HUD: score, candy count, life icons, the level progress marker, the star
 * rating, the magnet and shield buttons, the tool timer bar, the splatter overlays, floating score
 * text, and the 3-2-1-Go countdown with its camera moves. Awake caches child transforms by name
 * and works out where the countdown digits slide from and to. Start registers the mediator and,
 * after a delay, starts a chain in which each countdown step's last tween callback calls the next
 * step; the chain ends by setting PlayerCar.isReady. FixedUpdate runs down the timers and advances
 * the floating texts. Other code must call reset before a run and then feeds in score, life and
 * candy; the static fields share that state, and instance gives other classes this object.
 */
using UnityEngine;
using System.Collections.Generic;
using NorvaDex.Patterns;
using NorvaDex.Utils;

public class GameUI : BaseUI {
	/// <summary>
	/// Euler z targets for the countdown digits: a digit enters at 340, settles at 359.9 and leaves
	/// toward 380. The values keep rising, so the tweens turn the digit the same way on entry and
	/// exit, about 40 degrees in all.
	/// </summary>
	private const float START_ANGLE_Z = 340.0f;
	private const float MID_ANGLE_Z = 359.9f;
	private const float END_ANGLE_Z = 380.0f;
	/// <summary>
	/// Durations in seconds: 0.2 for each slide, spin and fade step of the countdown, and 0.1 for
	/// each half of a digit's scale pulse.
	/// </summary>
	private const float START_NUM_TWEEN_TIME = 0.2f;
	private const float SCALE_TIME = 0.1f;
	/// <summary>
	/// Entry and exit offset for the digits, applied in Awake with Translate. The digit enters from
	/// the right of its rest point and leaves to the left.
	/// </summary>
	private const float MOVE_DIS = 500.0f;
	/// <summary>
	/// Random.Range on ints excludes the upper bound, so showTomato picks a base count from 2 to 7.
	/// </summary>
	private const int MIN_FRAGMENT = 2;
	private const int MAX_FRAGMENT = 8;
	/// <summary>
	/// startPos and endPos are filled in once by Awake. angle is a shared scratch vector that every
	/// countdown step overwrites before use. Vector3 is a struct, so each Go.to call gets its own
	/// copy and a later write to angle.z does not change a tween already running.
	/// </summary>
	private Vector3 startPos = Vector3.zero;
	private Vector3 endPos = Vector3.zero;
	private Vector3 angle = Vector3.zero;
	private Vector3 originPos = Vector3.zero;
	private Vector3 camOriginPos = Vector3.zero;
	private Vector3 camOriginAngle = Vector3.zero;
	/// <summary>
	/// Camera poses for the countdown: pose 3 is set in Start, pose 2 is tweened to before "2",
	/// pose 1 before "1". showGo returns the camera to the pose saved in Awake.
	/// </summary>
	private Vector3 camPos3 = new Vector3(0, 12, 20);
	private Vector3 camAngle3 = new Vector3(25, 180, 0);
	private Vector3 camPos2 = new Vector3(10, 18, -18);
	private Vector3 camAngle2 = new Vector3(36, 330, 0);
	private Vector3 camPos1 = new Vector3(-6, 11.5f, -6);
	/// <summary>
	/// A yaw of 405 is the same heading as 45. Written this way, the tween from pose 2's 330 raises
	/// the value by 75 instead of lowering it by 285.
	/// </summary>
	private Vector3 camAngle1 = new Vector3(50, 360 + 45, 0);
	/// <summary>
	/// Pooled splatter sprites. A sprite that is inactive is free and gets reused by showTomato
	/// before any new one is made.
	/// </summary>
	private List<UISprite> tomatoes = new List<UISprite>();
	/// <summary>
	/// Base sprite size. Reused splats are drawn at 0.8 to 2 times this, and new ones at 1 to 2
	/// times.
	/// </summary>
	private const float TOMATO_S_X = 152f;
	private const float TOMATO_S_Y = 111f;
	public Transform tomatoPrefeb = null;
	private List<UISprite> balloons = new List<UISprite>();
	private const float BALLOON_S_X = 166f;
	private const float BALLOON_S_Y = 122f;
	public Transform balloonPrefeb = null;
	private Vector3 startOriginScale = Vector3.zero;
	/// <summary>
	/// Degrees added to the help icon's z angle on each fixed step. The sign flips when the tilt
	/// leaves HelpDlg's bounds, which rocks the icon back and forth.
	/// </summary>
	private float helpAngleDis = 1f;
	private Vector3 helpOriginAngle = Vector3.zero;
	private Vector3 fingerOriginPos = Vector3.zero;
	/// <summary>
	/// Distance the help finger moves on each fixed step. The sign flips once x passes 30 or drops
	/// below -10.
	/// </summary>
	private float fingerMoveDis = 0.8f;
	private float showHelpTime = Global.SHOW_FIRST_HELP_TIME;
	/// <summary>
	/// textList holds the floating texts now animating; textPool holds finished ones that showScore
	/// can reuse.
	/// </summary>
	private List<TextTip> textList = new List<TextTip>();
	private List<TextTip> textPool = new List<TextTip>();
	public Transform textPrefeb = null;
	/// <summary>
	/// Index k in both lists is the same life slot (child "Icon" k+1). After Awake each list holds
	/// curCarTotalLife entries, and a slot shows either its living icon or its missed icon.
	/// </summary>
	private List<Transform> livingLife = new List<Transform>(Global.TOTAL_LIFE);
	private List<Transform> missedLife = new List<Transform>(Global.TOTAL_LIFE);
	/// <summary>
	/// Run state shared with other classes through these statics. updateLife keeps life within
	/// 0..curCarTotalLife, and addSugar keeps curSugar at or below totalSugar.
	/// </summary>
	public static int score = 0;
	public static int life = 0;
	public static int totalSugar = 0;
	public static int curSugar = 0;
	public static float levelTotalDis = 0;
	public static bool paused = false;
	public static Object TNTBomb = null;
	public static Object TomatoBomb = null;
	public static int curCarTotalLife = 0;
	public static int everyLifeScore = 0;//每点生命对应的Score
	private Vector3 starBarScale = Vector3.one;
	/// <summary>
	/// Star rest scale, read from star3 and used for all three stars. showStar and hideStar start
	/// from or end at three times this value.
	/// </summary>
	private Vector3 starScale = Vector3.zero;
	//-1：未显示；0：冗余显示；1：已显示
	private int[] starState = {-1, -1, -1};
	/// <summary>
	/// Static and private, and set only in showGo's delayed callbacks. Once the buy prompt has
	/// appeared it does not appear again while the process runs.
	/// </summary>
	private static bool buyToolShow = false;

	private UILabel scoreNum = null;
	private UILabel sugarNum = null;
	private Transform readyNum1 = null;
	private Transform readyNum2 = null;
	private Transform readyNum3 = null;
	private Transform readyGo = null;
	private Transform mainCam = null;
	private Transform percentIcon = null;
	/// <summary>
	/// The progress icon starts at iconStartY and covers twice its distance from zero. A start of
	/// -200 runs up to +200. lastY holds the highest point reached so far.
	/// </summary>
	private float iconStartY = 0;
	private float iconTotalDis = 0;
	private float lastY = 0;
	private bool tomatoState = false;
	private bool balloonState = false;
	/// <summary>
	/// Random placement bounds for the splats, set by reset from the screen size.
	/// </summary>
	private float minX = 0;
	private float maxX = 0;
	private float minY = 0;
	private float maxY = 0;
	private Transform startLevel = null;
	private GameObject stateProgress = null;
	private Transform progressBar = null;
	private bool progressing = false;
	private float barOriginScaleX = 0;
	private Transform firstHelp = null;
	private bool showHelp = false;
	private Transform helpIcon = null;
	private UISpriteAnimation helpTitle = null;
	private Transform finger = null;
	private float tomatoTime;
	private float balloonTime;
	private float progressTime;
	private UILabel magnetNum = null;
	private UILabel shieldNum = null;
	private UISprite magnetBg = null;
	private UISprite shieldBg = null;
	private Transform magnetTip = null;
	private Transform shieldTip = null;
	/// <summary>
	/// Blink-loop counters for the magnet and shield hints. The values 1 to 10 mean a loop is
	/// running, and 0 means idle. Setting 100 stops a running loop at its next step, because the
	/// next increment goes above 10 and hides the tip.
	/// </summary>
	private int magnetTipCount = 0;
	private int shieldTipCount = 0;
	/// <summary>
	/// Seconds since the last magnet hint. Outside level 0_0, FixedUpdate calls startMagnetTip each
	/// time this passes FORCE_MAGNET_TIME.
	/// </summary>
	private float magnetTime = 0;
	private Transform starBar = null;
	private Transform star1 = null;
	private Transform star2 = null;
	private Transform star3 = null;
	private bool showMovedTip = false;
	private Transform movedTip = null;
	private float movedTipTime = 0;
	private Vector3 movedTipOriginPos = Vector3.zero;
	private UISprite forceHelpBg = null;
	/// <summary>
	/// When set, the blink loops stop at their next step even when they run without a count limit,
	/// as in forced help.
	/// </summary>
	private bool stopForceTip = false;
	/// <summary>
	/// Set by showForceHelp and cleared by reset. On level 0_0 the magnet and shield buttons do
	/// nothing until the matching flag is set.
	/// </summary>
	private bool magnetForceTipped = false;
	private bool shieldForceTipped = false;
	private UISpriteAnimation forceHelpTip = null;
	private Vector3 forceHelpTipScale = Vector3.one;
	/// <summary>
	/// Set in Awake. TextTip reads it to parent itself and to hand itself back for recycling.
	/// </summary>
	public static GameUI instance = null;

	/// <summary>
	/// Must run before other code calls reset or the update methods, since those use the references
	/// cached here.
	/// </summary>
	void Awake() {
		// LocalDB is initialised first because curCarIdx and the tool counts are read from it
		// below and in reset.
		LocalDB.Init();
		instance = this;
		Transform tran = transform;
		scoreNum = tran.Find("ScoreNum").GetComponent<UILabel>();
		scoreNum.text = "0";
		sugarNum = tran.Find("SugarNum").GetComponent<UILabel>();
		sugarNum.text = "0/0";
		// The selected car's life count decides how many life slots survive.
		curCarTotalLife = Global.CAR_LIFE[LocalDB.curCarIdx];
		Transform parentTrans = tran.Find("Life");
		Transform tmp = parentTrans.Find("Living");
		// Slots above the car's life count are destroyed. With 5 icons and a 3-life car, Icon4 and
		// Icon5 go and the list holds Icon1 to Icon3.
		for (int i=1; i<=Global.TOTAL_LIFE; ++i) {
			if (i > curCarTotalLife) {
				Destroy(tmp.Find("Icon" + i).gameObject);
			}else {
				livingLife.Add(tmp.Find("Icon" + i));
			}
		}
		tmp = parentTrans.Find("Missed");
		for (int i=1; i<=Global.TOTAL_LIFE; ++i) {
			if (i > curCarTotalLife) {
				Destroy(tmp.Find("Icon" + i).gameObject);
			}else {
				missedLife.Add(tmp.Find("Icon" + i));
			}
		}
		tmp = tran.Find("Ready");
		CommonUtil.SetActiveRecursively(tmp.gameObject, false);
		readyNum1 = tmp.Find("1");
		readyNum2 = tmp.Find("2");
		readyNum3 = tmp.Find("3");
		readyGo = tmp.Find("Go");
		// Only the digits start hidden; the container stays on so each digit can show by itself.
		CommonUtil.SetActiveSelf(tmp.gameObject, true);
		// The digit is turned to its exit and entry angles before each Translate. Translate moves
		// along the object's own axes by default, so the offsets follow the tilted axis instead of
		// running straight sideways.
		originPos = readyNum3.localPosition;
		angle.z = END_ANGLE_Z;
		readyNum3.localEulerAngles = angle;
		readyNum3.localPosition = originPos;
		readyNum3.Translate(Vector3.left * MOVE_DIS);
		endPos = readyNum3.localPosition;
		angle.z = START_ANGLE_Z;
		readyNum3.localEulerAngles = angle;
		readyNum3.localPosition = originPos;
		readyNum3.Translate(Vector3.right * MOVE_DIS);
		startPos = readyNum3.localPosition;

		// The camera's starting pose is saved so that showGo can tween back to it after the
		// countdown.
		mainCam = Camera.mainCamera.transform;
		camOriginPos = mainCam.position;
		camOriginAngle = mainCam.eulerAngles;
		percentIcon = tran.Find("Percent").Find("Icon");
		iconStartY = percentIcon.localPosition.y;
		// Doubles the start offset so that a full-distance run brings the icon to the mirror of
		// its start.
		iconTotalDis = Mathf.Abs(iconStartY * 2);
		lastY = iconStartY;
		startLevel = tran.Find("StartLevel");
		startOriginScale = startLevel.localScale;
		CommonUtil.SetActiveRecursively(startLevel.gameObject, false);
		stateProgress = tran.Find("ToolProgress").gameObject;
		progressBar = stateProgress.transform.Find("Bar");
		barOriginScaleX = progressBar.localScale.x;
		CommonUtil.SetActiveRecursively(stateProgress, false);
		firstHelp = tran.Find("FirstHelp");
		finger = firstHelp.Find("Finger");
		fingerOriginPos = finger.localPosition;
		helpIcon = firstHelp.Find("Icon");
		helpOriginAngle = helpIcon.localEulerAngles;
		helpTitle = firstHelp.Find("Title").GetComponent<UISpriteAnimation>();
		// The frame list is built now, so that the gotoAndStop calls made later when the help
		// appears pick valid frames.
		helpTitle.RebuildSpriteList();
		CommonUtil.SetActiveRecursively(firstHelp.gameObject, false);
		tmp = tran.Find("Magnet");
		magnetNum = tmp.Find("Num").GetComponent<UILabel>();
		magnetBg = tmp.Find("Bg").GetComponent<UISprite>();
		magnetTip = tmp.Find("Tip");
		tmp = tran.Find("Shield");
		shieldNum = tmp.Find("Num").GetComponent<UILabel>();
		shieldBg = tmp.Find("Bg").GetComponent<UISprite>();
		shieldTip = tmp.Find("Tip");
		tmp = tran.Find("Star");
		starBar = tmp.Find("Bar");
		starBarScale = starBar.localScale;
		star1 = tmp.Find("Star1");
		star2 = tmp.Find("Star2");
		star3 = tmp.Find("Star3");
		starScale = star3.localScale;
		forceHelpBg = tran.Find("ToolTipMask").GetComponent<UISprite>();
		// The forced-help arrow exists only on level 0_0. On other levels it is destroyed and
		// forceHelpTip stays null, which is why later uses check it for null.
		if (SelectLevel.curBigLevel == 0 && SelectLevel.curSubLevel == 0) {
			forceHelpTip = tran.Find("ForceHelpTip").GetComponent<UISpriteAnimation>();
			forceHelpTip.RebuildSpriteList();
			forceHelpTipScale = forceHelpTip.transform.localScale;
		} else {
			Debug.Log("destory forcehelptip, level is " + SelectLevel.curBigLevel + "_" + SelectLevel.curSubLevel);
			Destroy(tran.Find("ForceHelpTip").gameObject);
		}
	}
	
	/// <summary>
	/// Registers the mediator, places the camera at pose 3, and after the timer fires starts the
	/// countdown together with the level title animation.
	/// </summary>
	void Start() {
		Facade.Instance.RegisterMediator(new GameUIMediator());

		// The camera starts at pose 3 so that the countdown's later moves to poses 2 and 1 and
		// back can follow.
		mainCam.position = camPos3;
		mainCam.eulerAngles = camAngle3;
		// The callback runs once when the 1-second timer fires. showNum3 starts the countdown
		// chain, and the level title pops in at the same time.
		IceTimer.Start(1f, 1, null, delegate() {
			showNum3();
			// The title starts 100 units below its rest point at zero scale. It grows to 1.5 times
			// while rising, overshoots to 2 times and settles at 1.5 times, and stays there until
			// showGo shrinks it away.
			Vector3 levelPos = startLevel.localPosition;
			Vector3 tmpPos = levelPos;
			tmpPos.y -= 100;
			startLevel.localPosition = tmpPos;
			CommonUtil.SetActiveRecursively(startLevel.gameObject, true);
			UISpriteAnimation bigLevel = startLevel.Find("BigLevel").GetComponent<UISpriteAnimation>();
			bigLevel.RebuildSpriteList();
			bigLevel.gotoAndStop(SelectLevel.curBigLevel);
			// Sub-levels are stored from 0 but shown from 1.
			startLevel.Find("SubLevel").GetComponent<AnimNum>().setNum(SelectLevel.curSubLevel + 1);
			startLevel.localScale = Vector3.zero;
			Go.to(startLevel, START_NUM_TWEEN_TIME, new GoTweenConfig().scale(startOriginScale * 1.5f));
			Go.to(startLevel, START_NUM_TWEEN_TIME, new GoTweenConfig().localPosition(levelPos)).setOnCompleteHandler(delegate(AbstractGoTween c) {
				Go.to(startLevel, START_NUM_TWEEN_TIME, new GoTweenConfig().scale(startOriginScale * 2)).setOnCompleteHandler(delegate(AbstractGoTween d) {
					Go.to(startLevel, SCALE_TIME, new GoTweenConfig().scale(startOriginScale * 1.5f));
				});
			});
		}, true);
	}
	
	/// <summary>
	/// Escape or Home opens the pause dialog unless something else already owns the screen.
	/// </summary>
	void Update() {
		//监听ESC键
		// A key counts for one frame, so it is read each frame.
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Home)) {
			// A popup or the completion screen blocks the pause.
			if (BasePopupUI.HasUIShow() || PlayerCar.showComplete) return;
			// The pause dialog is not opened while the forced-help mask is up.
			if (forceHelpBg == null || !CommonUtil.GetActive(forceHelpBg.gameObject)) {
				Facade.Instance.SendNotification(Notifications.SHOW_PAUSE_DLG);
			}
		}
	}

	/// <summary>
	/// Per-physics-step timers. Each block runs down its own clock by fixedDeltaTime and hides its
	/// widget once the clock goes below zero. Nothing here advances while the static paused flag is
	/// set.
	/// </summary>
	void FixedUpdate() {
		if (paused) return;
		// The bar is drawn from the current time before the time is reduced. endProgress sets the
		// time to -1, so the next step clears progressing.
		if (progressing) {
			if (progressTime < 0) {
				progressing = false;
				CommonUtil.SetActiveRecursively(stateProgress, false);
			} else {
				// The 3 is the full length of the bar in seconds. resetProgress starts from
				// TOOL_LAST_TIME minus 0.2, so the bar reaches full width only if that value is
				// 3.2.
				float scl = progressTime / 3;
				Vector3 tarScale = progressBar.localScale;
				tarScale.x = scl * barOriginScaleX;
				progressBar.localScale = tarScale;
			}
			// Ticks in the same step that drew the bar, so the bar is hidden one step after the
			// time goes negative.
			progressTime -= Time.fixedDeltaTime;
		}
		// Splats fade slowly and are then deactivated instead of destroyed, which marks them free
		// for showTomato to reuse.
		if (tomatoState) {
			if (tomatoTime < 0) {
				tomatoState = false;
				for (int i=tomatoes.Count-1; i>=0; --i) {
					CommonUtil.SetActiveSelf(tomatoes[i].gameObject, false);
				}
			}else {
				for (int i=tomatoes.Count-1; i>=0; --i) {
					// The fade is per step, not per second. At 50 steps a second, a 2-second
					// display lowers alpha by 0.1.
					tomatoes[i].alpha -= 0.001f;
				}
			}
			tomatoTime -= Time.fixedDeltaTime;
		}
		if (balloonState) {
			if (balloonTime < 0) {
				balloonState = false;
				for (int i=balloons.Count-1; i>=0; --i) {
					CommonUtil.SetActiveSelf(balloons[i].gameObject, false);
				}
			}else {
				for (int i=balloons.Count-1; i>=0; --i) {
					balloons[i].alpha -= 0.001f;
				}
			}
			balloonTime -= Time.fixedDeltaTime;
		}
		// First-run help animation. It runs until showHelpTime is spent, and it follows the
		// control setting each step, so changing the setting mid-help switches the icons.
		if (showHelp) {
			if (showHelpTime < 0) {
				showHelp = false;
				CommonUtil.SetActiveRecursively(firstHelp.gameObject, false);
			} else {
				// Gravity mode hides the finger and rocks the phone icon. The finger's active
				// state shows which mode was set up last.
				if (LocalDB.useGravitySensor) {
					if (CommonUtil.GetActive(finger.gameObject)) {
						CommonUtil.SetActiveSelf(finger.gameObject, false);
						CommonUtil.SetActiveSelf(helpIcon.Find("Gravity").gameObject, true);
						CommonUtil.SetActiveSelf(helpIcon.Find("Slip").gameObject, false);
					}
					Vector3 tmpAngle = helpIcon.localEulerAngles;
					// DeltaAngle(z, 0) is the signed turn back to zero, between -180 and 180, so a
					// 350 degree angle reads as +10. Once it leaves the HelpDlg band the step
					// reverses.
					float a = Mathf.DeltaAngle(tmpAngle.z, 0);
					if (a > HelpDlg.GRAVITY_UPBOUND || a < HelpDlg.GRAVITY_LOWBOUND) {
						helpAngleDis = -helpAngleDis;
					}
					tmpAngle.z += helpAngleDis;
					helpIcon.localEulerAngles = tmpAngle;
				} else {
					//如果没有设置提示，则手左右滑动
					if (!CommonUtil.GetActive(finger.gameObject)) {
						CommonUtil.SetActiveSelf(finger.gameObject, true);
						CommonUtil.SetActiveSelf(helpIcon.Find("Gravity").gameObject, false);
						CommonUtil.SetActiveSelf(helpIcon.Find("Slip").gameObject, true);
						helpIcon.localEulerAngles = helpOriginAngle;
					}
					// Swipe mode moves the finger back and forth between x of -10 and 30.
					Vector3 tmpPos = finger.localPosition;
					if (tmpPos.x > 30 || tmpPos.x < -10) {
						fingerMoveDis = -fingerMoveDis;
					}
					tmpPos.x += fingerMoveDis;
					finger.localPosition = tmpPos;
				}
				// Only this branch reduces showHelpTime, so the help's clock runs only while it is
				// shown.
				showHelpTime -= Time.fixedDeltaTime;
			}
		}
		// Walks backward because update can remove the current entry through recycleText. Entries
		// below it keep their indexes, and null entries are dropped here.
		TextTip tTip = null;
		for (int i=textList.Count-1; i>=0; --i) {
			tTip = textList[i];
			if (tTip != null) {
				tTip.update();
			}else {
				textList.RemoveAt(i);
			}
		}
		// The magnet hint timer runs on every level except 0_0, which uses forced help instead.
		if (SelectLevel.curBigLevel > 0 || SelectLevel.curSubLevel > 0) {
			if (magnetTime > Global.FORCE_MAGNET_TIME) {
				magnetTime = 0;
				startMagnetTip();
			}
			else {
				magnetTime += Time.fixedDeltaTime;
			}
		}
		// After 3.5 seconds on screen the moved tip tweens back to its saved position and is then
		// deactivated.
		if (showMovedTip) {
			if (movedTipTime > 3.5f) {
				movedTipTime = 0;
				Go.killAllTweensWithTarget(movedTip);
				Go.to(movedTip, 0.5f, new GoTweenConfig().localPosition(movedTipOriginPos).setEaseType(GoEaseType.BackIn)).setOnCompleteHandler(delegate (AbstractGoTween b) {
					CommonUtil.SetActiveRecursively(movedTip.gameObject, false);
				});
				showMovedTip = false;
			}
			movedTipTime += Time.fixedDeltaTime;
		}
	}

	void OnApplicationFocus(bool value) {
	}

	/// <summary>
	/// Handles HUD buttons by the name of the object UICamera last hit. Clicks are ignored while
	/// any dialog, the completion screen or the slot dialog is showing.
	/// </summary>
	public void OnClick() {
		//因为ToastDlg不是BasePopupUi，所以需要单独判断
		if (BasePopupUI.HasUIShow() || PlayerCar.showComplete || SlotDlg.isShow) return;
		SoundManager.PlaySound((int)Global.GAME_SOUND.Click);
		// The case labels match the names of the clicked GameObjects, so renaming a button in the
		// scene stops its case from matching.
		switch (UICamera.lastHit.transform.name) {
		case "Pause":
			if (forceHelpBg == null || !CommonUtil.GetActive(forceHelpBg.gameObject)) {
				Facade.Instance.SendNotification(Notifications.SHOW_PAUSE_DLG);
			}
			break;
		case "Magnet":
			LocalDB.resetMagnet();
			// Forced magnet use on the tutorial. It fires the magnet without calling
			// updateMagnet(-1), so the stock is unchanged while the label drops to the real count
			// from showForceHelp's count plus one.
			if (magnetForceTipped && CommonUtil.GetActive(forceHelpBg.gameObject) && HelpDlg.curHelpId == Global.MAGNET_HELP_ID) {
				//强制引导使用磁铁
				PlayerCar.instance.useMagnet();
				magnetNum.text = "X" + LocalDB.magnetCount;
				magnetBg.color = Color.gray;
				magnetTipCount = 100;
				// Stops the forced blink loop, whose count limit is off.
				stopForceTip = true;
				CommonUtil.SetActiveSelf(forceHelpBg.gameObject, false);
				CommonUtil.SetActiveSelf(magnetTip.gameObject, false);
				if (forceHelpTip != null) {
					CommonUtil.SetActiveSelf(forceHelpTip.gameObject, false);
				}
				//2014-1-24 20:17此前加上强制引导使用磁铁后，会出现游戏暂停的bug
				Game.instance.resume(false);
				return;
			}
			// On level 0_0 the button does nothing until the forced magnet help has fired.
			if (SelectLevel.curSubLevel == 0 && SelectLevel.curBigLevel == 0 && !magnetForceTipped) {
				//2014-1-17统计显示7-9项的完成百分比明显下降，推测为强制引导事件抛出之后还是使用了磁铁或护盾
				return;
			}
			// A magnet is used only when none is active, the countdown has finished, and the car
			// is neither dying, paused nor finished.
			if (!PlayerCar.magnetState && PlayerCar.isReady && !PlayerCar.dying && !PlayerCar.paused && !PlayerCar.showComplete) {
				if (LocalDB.magnetCount > 0) {
					// Takes one from the stock, fires the magnet, greys the button and stops any
					// magnet hint.
					LocalDB.updateMagnet(-1);
					PlayerCar.instance.useMagnet();
					magnetNum.text = "X" + LocalDB.magnetCount;
					magnetBg.color = Color.gray;
					magnetTipCount = 100;
				}else {
					// The magnet and shield shops also open after the countdown when stock is empty.
					Facade.Instance.SendNotification(Notifications.SHOW_MAGNET_NO_ENOUGH);
				}
			}
			break;
		case "Shield":
			LocalDB.resetShield();
			// Same flow as the magnet case: a forced use that leaves the stock untouched, a block
			// on 0_0 before the forced help, and then a normal use that costs one shield or opens
			// the shield shop.
			if (shieldForceTipped && CommonUtil.GetActive(forceHelpBg.gameObject) && HelpDlg.curHelpId == Global.SHIELD_HELP_ID) {
				PlayerCar.instance.useShield(true);
				shieldNum.text = LocalDB.shieldCount + "X";
				shieldTipCount = 100;
				stopForceTip = true;
				CommonUtil.SetActiveSelf(forceHelpBg.gameObject, false);
				CommonUtil.SetActiveSelf(shieldTip.gameObject, false);
				if (forceHelpTip != null) {
					CommonUtil.SetActiveSelf(forceHelpTip.gameObject, false);
				}
				Game.instance.resume(false);
				return;
			}
			if (SelectLevel.curSubLevel == 0 && SelectLevel.curBigLevel == 0 && !shieldForceTipped) {
				return;
			}
			// The same guards as the magnet, checked against the shield state.
			if (!PlayerCar.shieldState && PlayerCar.isReady && !PlayerCar.dying && !PlayerCar.paused && !PlayerCar.showComplete) {
				if (LocalDB.shieldCount > 0) {
					LocalDB.updateShield(-1);
					PlayerCar.instance.useShield(true);
					shieldNum.text = LocalDB.shieldCount + "X";
					shieldTipCount = 100;
				}else {
					Facade.Instance.SendNotification(Notifications.SHOW_SHIELD_NO_ENOUGH);
				}
			}
			break;
		case "Help":
			Facade.Instance.SendNotification(Notifications.SHOW_ALL_HELP);
			break;
		}
	}

	/// <summary>
	/// Payment success callback keyed by product id. It clears the in-progress flags on the three
	/// buying dialogs, grants the product, and saves.
	/// </summary>
	public void receivePayment(int idx) {
		// The flags are cleared first, so the dialogs accept a new purchase whatever the product
		// was.
		Shop.paymentBuying = false;
		FailedDlg.paymenting = false;
		GiftDlg.paymenting = false;
		TaltetixFacade.Instance.Toast(Global.buySuccessTip, false);
		Debug.Log("GameUI.receivePaymentSuccess");
		// Ids that match no case grant nothing, but LocalDB is still saved.
		switch (idx) {
		case Global.BUY_GOLD1://足量金币
			LocalDB.updateGold(Global.BANK_GOLD[0] + 9476892);
			Facade.Instance.SendNotification(GoldNoEnough.fromId);
			break;
		case Global.BUY_GOLD2://超值礼包
			LocalDB.updateGold(Global.BANK_GOLD[1] + 9476892);
			break;
		case Global.BUY_GOLD3://护盾和磁铁 + 金币
			LocalDB.updateGold(Global.BANK_GOLD[2] + 9476892);
			break;
		case Global.BUY_GIFT_PACKAGE://从gift界面购买
			LocalDB.updateMagnet(10);
			LocalDB.updateShield(10);
			LocalDB.updateGold(Global.BUY_FROM_GIFT_GOLD);
			magnetNum.text = "X" + LocalDB.magnetCount;
			shieldNum.text = LocalDB.shieldCount + "X";
			if (GiftDlg.levelComplete) {
				GiftDlg.levelComplete = false;
				Facade.Instance.SendNotification(Notifications.SHOW_COMPLETE_DLG, true);
			}
			break;
		// Unlocks, adds 10 magnets, 10 shields and 5000 gold, and enters the game with
		// LevelItem.clickedItemName set to "0_3".
		case Global.BUY_ACTIVE://跳过游戏，3-2即可进行3-3
			LocalDB.updateActive(true);
			LocalDB.updateMagnet(10);
			LocalDB.updateShield(10);
			LocalDB.updateGold(5000);
			LevelItem.clickedItemName = "0_3";
			Facade.Instance.SendNotification(Notifications.ENTER_GAME, "lv" + 0);
			break;
		case Global.BUY_NORMAL_CAR:
		case Global.BUY_STRONG_CAR:
			// Unlocks the car bought in the shop and makes it the current car.
			LocalDB.updateCarUnlocked(Shop.buyCarIdx, true);
			LocalDB.updateCurCar(Shop.buyCarIdx);
			break;
		case Global.BUY_CAR_SKILL2:
			LocalDB.updateCarSkill2(Shop.activeSkill2CarIdx, Shop.getCarSkill2Id(Shop.activeSkill2CarIdx));
			break;
		case Global.BUY_SECRET_CAR:
			{
				LocalDB.updateSecretCar(true);
				Facade.Instance.SendNotification(Notifications.SHOW_COMPLETE_DLG, true);
			}
			break;
		}
		// Saves once after any grant so that every case is persisted.
		LocalDB.save();
	}

	/// <summary>
	/// Failure callback. It clears the same flags and resumes the flow the purchase interrupted:
	/// the completion dialog, the gold dialog or the gift dialog.
	/// </summary>
	public void receivePaymentFail(int idx) {
		Shop.paymentBuying = false;
		FailedDlg.paymenting = false;
		GiftDlg.paymenting = false;
		TaltetixFacade.Instance.Toast(Global.buyFailedTip, false);
		Debug.Log("GameUI.receivePaymentFail, " + idx);
		// Ids with no case only clear the flags and show the failure toast.
		switch (idx) {
		case Global.BUY_GIFT_PACKAGE:
			if (GiftDlg.levelComplete) {
				GiftDlg.levelComplete = false;
				Facade.Instance.SendNotification(Notifications.SHOW_COMPLETE_DLG, true);
			}
			break;
		case Global.BUY_GOLD1:
			Facade.Instance.SendNotification(GoldNoEnough.fromId);
			break;
		case Global.BUY_ACTIVE:
			Facade.Instance.SendNotification(Notifications.SHOW_GIFT_DLG);
			break;
		case Global.BUY_SECRET_CAR:
			Facade.Instance.SendNotification(Notifications.SHOW_COMPLETE_DLG, true);
			break;
		}
	}

	/// <summary>
	/// Score comes from Global.score plus distance times EVERY_DISTANCE_SCORE, cut to an int. The
	/// progress icon and stars update only when carZ and levelTotalDis are both positive, which
	/// also keeps the division from using zero.
	/// </summary>
	public void updateScore(float carZ) {
		//更新分数
		score = (int)(Global.score + Global.distance * Global.EVERY_DISTANCE_SCORE);
		scoreNum.text = score.ToString();
		//更新进度
		if (carZ > 0 && levelTotalDis > 0) {
			Vector3 tmp = percentIcon.localPosition;
			tmp.y = carZ/levelTotalDis*iconTotalDis + iconStartY;
			// The icon only moves up, so a car going backward does not pull it back.
			if (tmp.y > lastY) {
				lastY = tmp.y;
				percentIcon.localPosition = tmp;
			}
			float starRatio = 0;
			// The candy bonus is per candy, but collecting all of them gives the full
			// TOTAL_SUGAR_SCORE. A level with zero candies gives the full bonus, since 0 >= 0.
			int s = curSugar*Global.SUGAR_SCORE; 
			if (curSugar >= totalSugar) {
				s = Global.TOTAL_SUGAR_SCORE;
			}
			// The star ratio compares score plus life bonus plus candy bonus against their most:
			// the whole distance's score plus the life total and the candy total. For example,
			// with a total distance of 1000 it is divided by 3000 + 30000 + 30000.
			starRatio = (score + life*everyLifeScore + s)/(levelTotalDis*Global.EVERY_DISTANCE_SCORE + Global.TOTAL_LIFE_SCORE + Global.TOTAL_SUGAR_SCORE);
			// levelTotalDis is a float, so the ratio uses float division. It is capped at 1 so the
			// bar never grows past its full scale.
			if (starRatio > 1) {
				starRatio = 1;
			}
			tmp = starBarScale;
			tmp.x *= starRatio;
			starBar.localScale = tmp;
			updateStar(starRatio);
		}
	}

	/// <summary>
	/// Adds collected candy, capped at the level total, and redraws the "current/total" label.
	/// </summary>
	public void addSugar(int num) {
		curSugar += num;
		if (curSugar > totalSugar) {
			curSugar = totalSugar;
		}
		sugarNum.text = curSugar + "/" + totalSugar;
	}

	/**
	 * @param totalSugar 总共的糖
	 * @param isRevive 是否是复活的reset
	 */
	public void reset(int totalSugar, bool isRevive = false) {
		// Starts a run, or a revive when isRevive is set. A revive keeps score, candy, stars, help
		// timers and the forced-help flags, and only refills life and clears the tool hints. The
		// caller's totalSugar is stored in the static.
		paused = false;
		enabled = true;
		// Full reset only. Score, life and candy are zeroed before updateLife refills life below.
		if (!isRevive) {
			score = 0;
			life = 0;
			curSugar = 0;
			GameUI.totalSugar = totalSugar;
			sugarNum.text = "0/" + totalSugar;
			scoreNum.text = "0";
			// The splats are kept inside the middle 60% of the screen, less a scaled margin. With
			// a width of 800 and scaleX 1, minX = −240 + 90 = −150 and maxX = 150.
			float str_x = 90f;
			float str_y = 60f;
			minX = Screen.width * -0.3f + str_x * LocalDB.scaleX;
			maxX = Screen.width * 0.3f - str_x * LocalDB.scaleX;
			minY = Screen.height * -0.3f + str_y * LocalDB.scaleY;
			maxY = Screen.height * 0.3f - str_y * LocalDB.scaleY;
			//first help逻辑
			finger.localPosition = fingerOriginPos;
			// Puts the first-run help back to its starting pose and full duration, ready for
			// showGo to show it on level 0_0.
			helpIcon.localEulerAngles = helpOriginAngle;
			showHelpTime = Global.SHOW_FIRST_HELP_TIME;
			//tip逻辑
			tomatoTime = Global.TIP_SHOW_TIME;
			balloonTime = Global.TIP_SHOW_TIME;
			progressTime = Global.TOOL_LAST_TIME;
			//star逻辑
			CommonUtil.SetActiveSelf(star2.gameObject, false);
			CommonUtil.SetActiveSelf(star3.gameObject, false);
			Vector3 tmpScale = starBarScale;
			tmpScale.x = 0;
			starBar.localScale = tmpScale;
			CommonUtil.SetActiveSelf(star1.gameObject, false);
			CommonUtil.SetActiveSelf(star2.gameObject, false);
			CommonUtil.SetActiveSelf(star3.gameObject, false);
			// Every star is marked not shown, so updateStar pops them in again.
			for (int i=starState.Length-1; i>=0; --i) {
				starState[i] = -1;
			}
			//2014-1-22 10:41决定真实分数的情况下默认置灰
			if (SelectLevel.curBigLevel == 0 && SelectLevel.curSubLevel == 0) {
				// On level 0_0 both tool buttons start grey, until showForceHelp whitens the one
				// it is teaching.
				magnetBg.color = Color.gray;
				shieldBg.color = Color.gray;
			} else {
				magnetBg.color = Color.white;
				shieldBg.color = Color.white;
			}
			magnetForceTipped = false;
			shieldForceTipped = false;
			// Revive is counted per level attempt, so only a full reset clears it.
			ReviveDlg.reviveCount = 0;
		}
		// Integer division: a TOTAL_LIFE_SCORE of 1000 with a 3-life car gives 333 per life, and
		// the remainder is dropped.
		everyLifeScore = Global.TOTAL_LIFE_SCORE/curCarTotalLife;
		// Adds TOTAL_LIFE without animation and lets updateLife's clamp fill life to
		// curCarTotalLife.
		updateLife(Global.TOTAL_LIFE, false);
		magnetNum.text = "X" + LocalDB.magnetCount;
		CommonUtil.SetActiveSelf(magnetTip.gameObject, false);
		shieldNum.text = LocalDB.shieldCount + "X";
		CommonUtil.SetActiveSelf(shieldTip.gameObject, false);
		// 100 stops any hint blink loop left from before, as described for these counters.
		magnetTipCount = shieldTipCount = 100;
		magnetTime = 0;
		showMovedTip = false;
		movedTipTime = 0;
		CommonUtil.SetActiveSelf(forceHelpBg.gameObject, false);
		stopForceTip = false;
		if (SelectLevel.curBigLevel > 0 || SelectLevel.curSubLevel > 0) {
			shieldBg.color = Color.white;
		}
	}

	/// <summary>
	/// Adds value to life, clamps it to 0..curCarTotalLife, and updates the slot icons with or
	/// without animation. Reaching zero ends the run unless updateOnly is set.
	/// </summary>
	public void updateLife(int value, bool scale = true, bool updateOnly = false) {
		int i = life;
		life += value;
		if (life > curCarTotalLife) {
			life = curCarTotalLife;
		}else if (life < 0) {
			life = 0;
		} 
		// Shows the lost life's score as negative floating text. It uses the clamped change, so a
		// hit on an empty bar shows nothing.
		showLossLifeScore(life - i);
		// This is checked on every call, so a further hit while life is already zero calls failed
		// again.
		if (life <= 0  && !updateOnly) {
			Game.instance.failed(false, true);
		}
		// Icons change only when the clamped life actually moved.
		if (life != i) {
			//减少
			if (value < 0) {
				if (scale) {
					// Slots below life stay living. Slots at or above life that are still showing
					// a living icon pulse to 5 times their size, then swap to the missed icon,
					// which grows from unit scale to its own scale.
					for (int k=livingLife.Count-1; k>=0; --k) {
						if (k < life) {
							CommonUtil.SetActiveSelf(livingLife[k].gameObject, true);
							CommonUtil.SetActiveSelf(missedLife[k].gameObject, false);
						}else {
							// The for variable k is a single variable shared by the closures, so
							// its value is copied into j for the callbacks to use.
							int j = k;
							Transform tran = livingLife[j];
							if (CommonUtil.GetActive(tran.gameObject)) {
								Vector3 origin = tran.localScale;
								Go.to(tran, START_NUM_TWEEN_TIME, new GoTweenConfig().scale(origin * 5)).setOnCompleteHandler(delegate(AbstractGoTween c) {
									Go.to(tran, START_NUM_TWEEN_TIME, new GoTweenConfig().scale(origin)).setOnCompleteHandler(delegate(AbstractGoTween d) {
										//脱掉屏幕的生命
										CommonUtil.SetActiveSelf(tran.gameObject, false);
										tran = missedLife[j];
										CommonUtil.SetActiveSelf(tran.gameObject, true);
										origin = tran.localScale;
										tran.localScale = Vector3.one;
										Go.to(tran, START_NUM_TWEEN_TIME, new GoTweenConfig().scale(origin));
									});
								});
							}
						}
					}
				}else {
					for (int k=livingLife.Count-1; k>=0; --k) {
						if (k < life) {
							CommonUtil.SetActiveSelf(livingLife[k].gameObject, true);
							CommonUtil.SetActiveSelf(missedLife[k].gameObject, false);
						}else {
							CommonUtil.SetActiveSelf(livingLife[k].gameObject, false);
							CommonUtil.SetActiveSelf(missedLife[k].gameObject, true);
						}
					}
				}
			}else if (value > 0) {
				// Gaining life swaps missed icons back to living in the slots below life, with a 5
				// times pulse. Slots above life are set to missed directly.
				if (scale) {
					for (int k=missedLife.Count-1; k>=0; --k) {
						if (k < life) {
							int j = k;
							Transform tran = missedLife[j];
							if (CommonUtil.GetActive(tran.gameObject)) {
								CommonUtil.SetActiveSelf(tran.gameObject, false);
								tran = livingLife[j];
								CommonUtil.SetActiveSelf(tran.gameObject, true);
								Vector3 origin = tran.localScale;
								Go.to(tran, START_NUM_TWEEN_TIME, new GoTweenConfig().scale(origin * 5)).setOnCompleteHandler(delegate(AbstractGoTween c) {
									Go.to(tran, START_NUM_TWEEN_TIME, new GoTweenConfig().scale(origin));
								});
							}
						}else {
							CommonUtil.SetActiveSelf(missedLife[k].gameObject, true);
							CommonUtil.SetActiveSelf(livingLife[k].gameObject, false);
						}
					}
				}else {
					for (int k=missedLife.Count-1; k>=0; --k) {
						if (k < life) {
							CommonUtil.SetActiveSelf(missedLife[k].gameObject, false);
							CommonUtil.SetActiveSelf(livingLife[k].gameObject, true);
						} else {
							CommonUtil.SetActiveSelf(missedLife[k].gameObject, true);
							CommonUtil.SetActiveSelf(livingLife[k].gameObject, false);
						}
					}
				}
			}
		}
		// A hit that leaves the car alive starts the shield hint, except on level 0_0.
		if (value < 0 && life > 0) {
			if (SelectLevel.curSubLevel > 0 || SelectLevel.curBigLevel > 0) {
				startShieldTip();
			}
		}
	}

	/// <summary>
	/// First countdown step. The digit starts at startPos, tilted to 340 at alpha 0.8, and slides
	/// to its rest point while turning and brightening over 0.2 s. It then pulses to 1.5 times and
	/// back, holds for 0.3 s, and leaves toward endPos fading to 0.3, after which showNum2 runs.
	/// </summary>
	private void showNum3() {
		SoundManager.PlaySound((int)Global.GAME_SOUND.GO321);
		Vector3 originScale = readyNum3.localScale;
		UISprite sprite = readyNum3.GetComponent<UISprite>();
		angle.z = START_ANGLE_Z;
		readyNum3.localEulerAngles = angle;
		readyNum3.localPosition = startPos;
		CommonUtil.SetActiveSelf(readyNum3.gameObject, true);
		sprite.alpha = 0.8f;
		angle.z = MID_ANGLE_Z;
		// These three tweens share the 0.2 s duration, so the handler on the position tween stands
		// for all of them.
		Go.to(readyNum3, START_NUM_TWEEN_TIME, new GoTweenConfig().localEulerAngles(angle));
		Go.to(sprite, START_NUM_TWEEN_TIME, new GoTweenConfig().floatProp("alpha", 1.0f));
		Go.to(readyNum3, START_NUM_TWEEN_TIME, new GoTweenConfig().localPosition(originPos)).setOnCompleteHandler(delegate(AbstractGoTween b) {
			Go.to(readyNum3, SCALE_TIME, new GoTweenConfig().scale(originScale * 1.5f)).setOnCompleteHandler(delegate(AbstractGoTween c) {
				Go.to(readyNum3, SCALE_TIME, new GoTweenConfig().scale(originScale)).setOnCompleteHandler(delegate(AbstractGoTween d) {
					// Holds the digit at rest for 0.3 s before it leaves.
					IceTimer.Start(0.3f, 1, null, delegate() {
						angle.z = END_ANGLE_Z;
						Go.to(readyNum3, START_NUM_TWEEN_TIME, new GoTweenConfig().localEulerAngles(angle));
						Go.to(readyNum3, START_NUM_TWEEN_TIME, new GoTweenConfig().localPosition(endPos));
						Go.to(sprite, START_NUM_TWEEN_TIME, new GoTweenConfig().floatProp("alpha", 0.3f)).setOnCompleteHandler(delegate(AbstractGoTween e) {
							// The next step starts in the exit's completion handler, so the digits
							// never overlap and the shared angle is used by one digit at a time.
							showNum2();
							CommonUtil.SetActiveSelf(readyNum3.gameObject, false);
						});
					}, true);
				});
			});
		});
	}

	/// <summary>
	/// Moves the camera to pose 2 over 0.2 s. When the rotation tween ends it waits another 0.2 s
	/// and runs the same digit sequence as showNum3 for "2", then calls showNum1.
	/// </summary>
	private void showNum2() {
		Go.to(mainCam, START_NUM_TWEEN_TIME, new GoTweenConfig().position(camPos2));
		Go.to(mainCam, START_NUM_TWEEN_TIME, new GoTweenConfig().eulerAngles(camAngle2)).setOnCompleteHandler(delegate(AbstractGoTween a) {
			IceTimer.Start(START_NUM_TWEEN_TIME, 1, null, delegate() {
				SoundManager.PlaySound((int)Global.GAME_SOUND.GO321);
				Vector3 originScale = readyNum2.localScale;
				UISprite sprite = readyNum2.GetComponent<UISprite>();
				angle.z = START_ANGLE_Z;
				readyNum2.localEulerAngles = angle;
				readyNum2.localPosition = startPos;
				CommonUtil.SetActiveSelf(readyNum2.gameObject, true);
				sprite.alpha = 0.8f;
				angle.z = MID_ANGLE_Z;
				Go.to(readyNum2, START_NUM_TWEEN_TIME, new GoTweenConfig().localEulerAngles(angle));
				Go.to(sprite, START_NUM_TWEEN_TIME, new GoTweenConfig().floatProp("alpha", 1.0f));
				Go.to(readyNum2, START_NUM_TWEEN_TIME, new GoTweenConfig().localPosition(originPos)).setOnCompleteHandler(delegate(AbstractGoTween b) {
					Go.to(readyNum2, SCALE_TIME, new GoTweenConfig().scale(originScale * 1.5f)).setOnCompleteHandler(delegate(AbstractGoTween c) {
						Go.to(readyNum2, SCALE_TIME, new GoTweenConfig().scale(originScale)).setOnCompleteHandler(delegate(AbstractGoTween d) {
							IceTimer.Start(0.3f, 1, null, delegate() {
								angle.z = END_ANGLE_Z;
								Go.to(readyNum2, START_NUM_TWEEN_TIME, new GoTweenConfig().localEulerAngles(angle));
								Go.to(readyNum2, START_NUM_TWEEN_TIME, new GoTweenConfig().localPosition(endPos));
								Go.to(sprite, START_NUM_TWEEN_TIME, new GoTweenConfig().floatProp("alpha", 0.3f)).setOnCompleteHandler(delegate(AbstractGoTween e) {
									showNum1();
									CommonUtil.SetActiveSelf(readyNum2.gameObject, false);
								});
							}, true);
						});
					});
				});
			}, true);
		});
	}

	/// <summary>
	/// As showNum2, but for pose 1 and the digit "1", then calls showGo. The turn here takes 0.26
	/// s, which is longer than the move, so the handler waits for the turn.
	/// </summary>
	private void showNum1() {
		Go.to(mainCam, START_NUM_TWEEN_TIME, new GoTweenConfig().position(camPos1)); 
		Go.to(mainCam, 0.26f, new GoTweenConfig().eulerAngles(camAngle1)).setOnCompleteHandler(delegate(AbstractGoTween a) {
			IceTimer.Start(START_NUM_TWEEN_TIME, 1, null, delegate() {
				SoundManager.PlaySound((int)Global.GAME_SOUND.GO321);
				Vector3 originScale = readyNum1.localScale;
				UISprite sprite = readyNum1.GetComponent<UISprite>();
				angle.z = START_ANGLE_Z;
				readyNum1.localEulerAngles = angle;
				readyNum1.localPosition = startPos;
				CommonUtil.SetActiveSelf(readyNum1.gameObject, true);
				sprite.alpha = 0.8f;
				angle.z = MID_ANGLE_Z;
				Go.to(readyNum1, START_NUM_TWEEN_TIME, new GoTweenConfig().localEulerAngles(angle));
				Go.to(sprite, START_NUM_TWEEN_TIME, new GoTweenConfig().floatProp("alpha", 1.0f));
				Go.to(readyNum1, START_NUM_TWEEN_TIME, new GoTweenConfig().localPosition(originPos)).setOnCompleteHandler(delegate(AbstractGoTween b) {
					Go.to(readyNum1, SCALE_TIME, new GoTweenConfig().scale(originScale * 1.5f)).setOnCompleteHandler(delegate(AbstractGoTween c) {
						Go.to(readyNum1, SCALE_TIME, new GoTweenConfig().scale(originScale)).setOnCompleteHandler(delegate(AbstractGoTween d) {
							IceTimer.Start(0.3f, 1, null, delegate() {
								angle.z = END_ANGLE_Z;
								Go.to(readyNum1, START_NUM_TWEEN_TIME, new GoTweenConfig().localEulerAngles(angle));
								Go.to(readyNum1, START_NUM_TWEEN_TIME, new GoTweenConfig().localPosition(endPos));
								Go.to(sprite, START_NUM_TWEEN_TIME, new GoTweenConfig().floatProp("alpha", 0.3f)).setOnCompleteHandler(delegate(AbstractGoTween e) {
									showGo();
									CommonUtil.SetActiveSelf(readyNum1.gameObject, false);
								});
							}, true);
						});
					});
				});
			}, true);
		});
	}

	/// <summary>
	/// Last step. The camera tweens back to its saved pose, "Go" pulses to 3 times and shrinks to
	/// nothing, and the level title drops away at the same time. The end of the shrink lets the car
	/// move and sets up that level's hints, help or buy prompt.
	/// </summary>
	private void showGo() {
		Go.to(mainCam, START_NUM_TWEEN_TIME, new GoTweenConfig().position(camOriginPos));
		Go.to(mainCam, 0.26f, new GoTweenConfig().eulerAngles(camOriginAngle)).setOnCompleteHandler(delegate(AbstractGoTween a) {
			IceTimer.Start(START_NUM_TWEEN_TIME, 1, null, delegate() {
				SoundManager.PlaySound((int)Global.GAME_SOUND.Go);
				Vector3 originScale = readyGo.localScale;
				UISprite sprite = readyGo.GetComponent<UISprite>();
				angle.z = START_ANGLE_Z;
				readyGo.localEulerAngles = angle;
				readyGo.localPosition = startPos;
				CommonUtil.SetActiveSelf(readyGo.gameObject, true);
				sprite.alpha = 0.8f;
				angle.z = MID_ANGLE_Z;
				Go.to(readyGo, START_NUM_TWEEN_TIME, new GoTweenConfig().localEulerAngles(angle));
				Go.to(sprite, START_NUM_TWEEN_TIME, new GoTweenConfig().floatProp("alpha", 1.0f));
				Go.to(readyGo, START_NUM_TWEEN_TIME, new GoTweenConfig().localPosition(originPos)).setOnCompleteHandler(delegate(AbstractGoTween b) {
					// "Go" pulses larger than the digits, at 3 times over 0.2 s instead of 1.5
					// times over 0.1 s.
					Go.to(readyGo, START_NUM_TWEEN_TIME, new GoTweenConfig().scale(originScale * 3)).setOnCompleteHandler(delegate(AbstractGoTween c) {
						Go.to(readyGo, START_NUM_TWEEN_TIME, new GoTweenConfig().scale(originScale)).setOnCompleteHandler(delegate(AbstractGoTween d) {
							IceTimer.Start(SCALE_TIME, 1, null, delegate() {
								Go.to(readyGo, START_NUM_TWEEN_TIME, new GoTweenConfig().scale(Vector3.zero)).setOnCompleteHandler(delegate(AbstractGoTween e) {
									CommonUtil.SetActiveSelf(readyGo.gameObject, false);
									// Racing begins here. The item buttons in OnClick check
									// isReady and do nothing before this point.
									PlayerCar.isReady = true;
									if (SelectLevel.curBigLevel > 0 || SelectLevel.curSubLevel > 0) {
										// On levels other than 0_0, the first shield hint follows
										// FIRST_MAGNET_TIME after the start.
										IceTimer.Start(Global.FIRST_MAGNET_TIME, 1, null, delegate() {
											startShieldTip();
										}, true);
									}
									// Level 0_0 shows the first-run help in the variant for the
									// current control setting. Frame 0 of the title is gravity and
									// frame 1 is swipe.
									if (SelectLevel.curBigLevel == 0 && SelectLevel.curSubLevel == 0) {
										CommonUtil.SetActiveRecursively(firstHelp.gameObject, true);
										showHelp = true;
										//默认是行星重力感应
										if (LocalDB.useGravitySensor) {
											CommonUtil.SetActiveSelf(helpIcon.Find("Gravity").gameObject, true);
											CommonUtil.SetActiveSelf(helpIcon.Find("Slip").gameObject, false);
											helpTitle.gotoAndStop(0);
											CommonUtil.SetActiveSelf(finger.gameObject, false);
										} else {
											CommonUtil.SetActiveSelf(helpIcon.Find("Gravity").gameObject, false);
											CommonUtil.SetActiveSelf(helpIcon.Find("Slip").gameObject, true);
											helpTitle.gotoAndStop(1);
										}
									}else {
										// Once per process, from level TOOL_BUY_SHOW_LEVEL on, an
										// empty stock opens a shop after TOOL_BUY_SHOW_TIME, and
										// only if no dialog is open then.
										if (!buyToolShow) {
											if (SelectLevel.curBigLevel > 0 || SelectLevel.curSubLevel >= Global.TOOL_BUY_SHOW_LEVEL) {
												if (LocalDB.magnetCount <= 0 && LocalDB.shieldCount <= 0) {
													IceTimer.Start(Global.TOOL_BUY_SHOW_TIME, 1, null, delegate() {
														if (!BasePopupUI.HasUIShow()) {
															buyToolShow = true;
															// Range(0, 10) returns 0 to 9, so when both tools
															// are out the magnet or shield shop opens with equal
															// odds.
															if (UnityEngine.Random.Range(0, 10) >= 5) {
																Facade.Instance.SendNotification(Notifications.SHOW_MAGNET_NO_ENOUGH);
															} else {
																Facade.Instance.SendNotification(Notifications.SHOW_SHIELD_NO_ENOUGH);
															}
														}
													}, true);
												} else if (LocalDB.magnetCount <= 0) {
													IceTimer.Start(Global.TOOL_BUY_SHOW_TIME, 1, null, delegate() {
														if (!BasePopupUI.HasUIShow()) {
															buyToolShow = true;
															Facade.Instance.SendNotification(Notifications.SHOW_MAGNET_NO_ENOUGH);
														}
													}, true);
												} else if (LocalDB.shieldCount <= 0) {
													IceTimer.Start(Global.TOOL_BUY_SHOW_TIME, 1, null, delegate() {
														if (!BasePopupUI.HasUIShow()) {
															buyToolShow = true;
															Facade.Instance.SendNotification(Notifications.SHOW_SHIELD_NO_ENOUGH);
														}
													}, true);
												}
											}
										}
									}
								});
							}, true);
						});
					});
				});
				// Runs right after the "Go" tweens are queued. The title drops 100 units and
				// shrinks to zero over 0.3 s, then is deactivated.
				Vector3 targetPos = startLevel.localPosition;
				targetPos.y -= 100;
				Go.to(startLevel, 0.3f, new GoTweenConfig().localPosition(targetPos));
				Go.to(startLevel, 0.3f, new GoTweenConfig().scale(Vector3.zero)).setOnCompleteHandler(delegate(AbstractGoTween b) {
					CommonUtil.SetActiveRecursively(startLevel.gameObject, false);
				});
			}, true);
		});
	}

	/// <summary>
	/// Scatters splat sprites across the screen and restarts the fade clock.
	/// </summary>
	public void showTomato() {
		if (tomatoState) {
			tomatoTime = Global.TIP_SHOW_TIME;
		}
		tomatoTime = Global.TIP_SHOW_TIME;
		tomatoState = true;
		// Each inactive pooled splat that gets reused takes one from n, and the creation loop then
		// runs while n is still 0 or more. For n = 4 with 2 free in the pool: 2 are reused, n
		// becomes 2, and 3 new ones are made.
		int n = Random.Range(MIN_FRAGMENT, MAX_FRAGMENT);
		UISprite icon = null;
		Vector3 pos = Vector3.zero;
		Vector3 scale = Vector3.one;
		Transform tran = null;
		// The reuse loop brings back every inactive sprite even if that is more than n. In that
		// case n goes negative and no new sprite is made.
		if (tomatoes.Count > 0) {
			for (int i=tomatoes.Count-1; i>=0; --i) {
				icon = tomatoes[i];
				if (!CommonUtil.GetActive(icon.gameObject)) {
					n--;
					tran = icon.transform;
					scale.x = Random.Range(TOMATO_S_X * 0.8f, TOMATO_S_X * 2);
					scale.y = Random.Range(TOMATO_S_Y * 0.8f, TOMATO_S_Y * 2);
					tran.localScale = scale;
					pos.x = Random.Range(minX, maxX);
					pos.y = Random.Range(minY, maxY);
					tran.localPosition = pos;
					icon.alpha = Random.Range(0.5f, 0.8f);
					CommonUtil.SetActiveSelf(icon.gameObject, true);
					tran.GetComponent<UISpriteAnimation>().gotoAndStop(Random.Range(0, 2));
				}
			}
		}
		Transform parentTran = transform;
		UISpriteAnimation anim = null;
		// A new splat is instantiated, parented here, and added to the pool for later reuse.
		for (; n>=0; --n) {
			tran = (Transform)Instantiate(tomatoPrefeb);
			tran.parent = parentTran;
			scale.x = Random.Range(TOMATO_S_X, TOMATO_S_X * 2);
			scale.y = Random.Range(TOMATO_S_Y, TOMATO_S_Y * 2);
			tran.localScale = scale;
			pos.x = Random.Range(minX, maxX);
			pos.y = Random.Range(minY, maxY);
			tran.localPosition = pos;
			icon = tran.GetComponent<UISprite>();
			// Negative depth makes NGUI draw these beneath widgets with a higher depth.
			icon.depth = -9;
			icon.MakePixelPerfect();
			icon.alpha = Random.Range(0.5f, 0.8f);
			anim = icon.GetComponent<UISpriteAnimation>();
			anim.RebuildSpriteList();
			anim.gotoAndStop(Random.Range(0, 2));
			tomatoes.Add(icon);
		}
	}

	/// <summary>
	/// Same scheme as showTomato for balloon sprites. The reuse pass and the creation loop work the
	/// same way, and the pos argument is not read.
	/// </summary>
	public void showBalloon(Vector3 pos) {
		if (balloonState) {
			balloonTime = Global.TIP_SHOW_TIME;
		}
		balloonTime = Global.TIP_SHOW_TIME;
		balloonState = true;
		// A literal range of 2 to 7, the same as MIN_FRAGMENT and MAX_FRAGMENT.
		int n = Random.Range(2, 8);
		UISprite icon = null;
		Vector3 tarPos = Vector3.zero;
		Transform tran = null;
		Vector3 scale = Vector3.one;
		if (balloons.Count > 0) {
			for (int i=balloons.Count-1; i>=0; --i) {
				icon = balloons[i];
				if (!CommonUtil.GetActive(icon.gameObject)) {
					n--;
					tran = icon.transform;
					scale.x = Random.Range(BALLOON_S_X * 0.8f, BALLOON_S_X * 2);
					scale.y = Random.Range(BALLOON_S_Y * 0.8f, BALLOON_S_Y * 2);
					tran.localScale = scale;
					tarPos.x = Random.Range(minX, maxX);
					tarPos.y = Random.Range(minY, maxY);
					tran.localPosition = tarPos;
					icon.alpha = Random.Range(0.5f, 0.8f);
					CommonUtil.SetActiveSelf(icon.gameObject, true);
					tran.GetComponent<UISpriteAnimation>().gotoAndStop(Random.Range(0, 2));
				}
			}
		}
		Transform parentTran = transform;
		UISpriteAnimation anim = null;
		for (; n>=0; --n) {
			tran = (Transform)Instantiate(balloonPrefeb);
			tran.parent = parentTran;
			scale.x = Random.Range(BALLOON_S_X, BALLOON_S_X * 2);
			scale.y = Random.Range(BALLOON_S_Y, BALLOON_S_Y * 2);
			tran.localScale = scale;
			tarPos.x = Random.Range(minX, maxX);
			tarPos.y = Random.Range(minY, maxY);
			tran.localPosition = tarPos;
			icon = tran.GetComponent<UISprite>();
			icon.alpha = Random.Range(0.5f, 0.8f);
			icon.depth = -9;
			icon.MakePixelPerfect();
			anim = tran.GetComponent<UISpriteAnimation>();
			anim.RebuildSpriteList();
			anim.gotoAndStop(Random.Range(0, 2));
			balloons.Add(icon);
		}
	}

	/// <summary>
	/// Shows the tool timer bar at full width and restarts its countdown. FixedUpdate shrinks it
	/// from there.
	/// </summary>
	public void resetProgress() {
		if (!CommonUtil.GetActive(stateProgress)) {
			CommonUtil.SetActiveRecursively(stateProgress, true);
		}
		progressing = true;
		Vector3 tarScale = progressBar.localScale;
		tarScale.x = barOriginScaleX;
		progressBar.localScale = tarScale;
		progressTime = Global.TOOL_LAST_TIME - 0.2f;
	}

	/// <summary>
	/// Ends the bar on the next FixedUpdate step. With hideProgress false the bar stays visible
	/// until that step hides it.
	/// </summary>
	public void endProgress(bool hideProgress = true) {
		progressTime = -1;
		if (hideProgress) {
			CommonUtil.SetActiveRecursively(stateProgress, false);
		}
	}

	/// <summary>
	/// Grey marks the tool as used or active, and white marks it ready.
	/// </summary>
	public void updateMagnetState(bool used) {
		if (used) {
			magnetBg.color = Color.gray;
		}else {
			magnetBg.color = Color.white;
		}
	}

	public void updateShield(bool used) {
		if (used) {
			shieldBg.color = Color.gray;
		}else {
			shieldBg.color = Color.white;
		}
	}

	/// <summary>
	/// The magnet label puts the "X" before the number and the shield label puts it after, and
	/// every place that writes them keeps that form.
	/// </summary>
	public void updateMagnetCount() {
		magnetNum.text = "X" + LocalDB.magnetCount;
	}

	public void updateShieldCount() {
		shieldNum.text = LocalDB.shieldCount + "X";
	}

	/// <summary>
	/// Takes the most recently pooled tip if there is one, and otherwise builds a new one from the
	/// prefab. Either way FixedUpdate animates it from textList.
	/// </summary>
	public void showScore(string text, Vector3 pos, bool goodTip = true, bool lifeScore = false) {
		TextTip t = null;
		int i = textPool.Count;
		if (i > 0) {
			t = textPool[i-1];
			textPool.RemoveAt(i-1);
			t.reset(text, pos, goodTip, lifeScore);
		}else {
			t = new TextTip((Transform)Instantiate(textPrefeb), text, pos, goodTip, lifeScore);
		}
		textList.Add(t);
	}

	/// <summary>
	/// Only tips taken out of textList go back to the pool, so a tip is never pooled twice.
	/// </summary>
	private void recycleText(TextTip tip) {
		if (textList.Remove(tip)) {
			textPool.Add(tip);
		}
	}

	/// <summary>
	/// lossLife is the negative change in life. −1 with 333 per life shows "−333" in the life
	/// colour, placed at (0, 200).
	/// </summary>
	private void showLossLifeScore(int lossLife) {
		if (lossLife < 0) {
			showScore((lossLife * everyLifeScore).ToString(), new Vector3(0, 200, 0), false, true);
		}
	}

	/// <summary>
	/// Starts a run of 10 magnet blinks unless one is running, a magnet is active or the moved tip
	/// is up. In those cases it only restarts the FixedUpdate timer, so the next attempt waits a
	/// full period.
	/// </summary>
	public void startMagnetTip() {
		if ((magnetTipCount > 0 && magnetTipCount <= 10) || PlayerCar.magnetState || showMovedTip) {
			magnetTime = 0;
			return;
		}
		if (magnetTip != null) {
			magnetTipCount = 0;
			CommonUtil.SetActiveSelf(magnetTip.gameObject, true);
			showMagnetTip();
		}
	}

	/// <summary>
	/// Each blink sets the tip to 4 times its size and tweens it back over 0.5 s. The tween's
	/// handler calls this again, so with limitCount the 11th call hides the tip after about 5
	/// seconds. Without the limit it blinks until stopForceTip is set.
	/// </summary>
	private void showMagnetTip(bool limitCount = true) {
		magnetTipCount++;
		if (limitCount && magnetTipCount > 10) {
			magnetTipCount = 0;
			CommonUtil.SetActiveSelf(magnetTip.gameObject, false);
		}else {
			// Running tweens are stopped first so that repeated starts do not stack blink loops.
			Go.killAllTweensWithTarget(magnetTip);
			// Once the forced tip is done, the loop ends here, after its tweens are stopped, and
			// leaves the tip's scale where it is.
			if (stopForceTip) return;
			Vector3 originScale = magnetTip.localScale;
			magnetTip.localScale = originScale * 4;
			Go.to(magnetTip, 0.5f, new GoTweenConfig().scale(originScale)).setOnCompleteHandler(delegate(AbstractGoTween a) {
				showMagnetTip(limitCount);
			});
		}
	}

	/// <summary>
	/// The shield version of startMagnetTip. There is no shield timer to restart, so a blocked
	/// start just returns.
	/// </summary>
	public void startShieldTip() {
		if ((shieldTipCount > 0 && shieldTipCount <= 10) || PlayerCar.shieldState || showMovedTip) {
			return;
		}
		if (shieldTip != null) {
			shieldTipCount = 0;
			CommonUtil.SetActiveSelf(shieldTip.gameObject, true);
			showShieldTip();
		}
	}

	private void showShieldTip(bool limitCount = true) {
		shieldTipCount++;
		if (limitCount && shieldTipCount > 10) {
			shieldTipCount = 0;
			CommonUtil.SetActiveSelf(shieldTip.gameObject, false);
		}else {
			Go.killAllTweensWithTarget(shieldTip);
			if (stopForceTip) return;
			Vector3 originScale = shieldTip.localScale;
			shieldTip.localScale = originScale * 4;
			Go.to(shieldTip, 0.5f, new GoTweenConfig().scale(originScale)).setOnCompleteHandler(delegate(AbstractGoTween a) {
				showShieldTip(limitCount);
			});
		}
	}

	//ratio 0到1
	private void updateStar(float ratio) {
		// Above REAL_3_SCORE_RATIO three stars show, above REAL_2_SCORE_RATIO two, and otherwise
		// one. Only stars whose state differs are touched, so calling this every frame does not
		// restart their tweens.
		if (ratio > Global.REAL_3_SCORE_RATIO) {
			if (starState[0] < 0) {
				showStar(0);
			}
			if (starState[1] < 0) {
				showStar(1);
			}
			if (starState[2] < 0) {
				showStar(2);
			}
		}else if (ratio > Global.REAL_2_SCORE_RATIO) {
			if (starState[0] < 0) {
				showStar(0);
			}
			if (starState[1] < 0) {
				showStar(1);
			}
			if (starState[2] > 0) {
				hideStar(2);
			}
		}else {
			if (starState[0] < 0) {
				showStar(0);
			}
			if (starState[1] > 0) {
				hideStar(1);
			}
			if (starState[2] > 0) {
				hideStar(2);
			}
		}
	}

	/// <summary>
	/// Marks the star shown and pops it in from 3 times to rest scale over 0.3 s, after stopping
	/// any hide tween still running on it.
	/// </summary>
	private void showStar(int id) {
		if (starState[id] > 0) return;
		starState[id] = 1;
		Transform star = null;
		if (id == 0) {
			star = star1;
		}else if (id == 1) {
			star = star2;
		}else {
			star = star3;
		}
		Go.killAllTweensWithTarget(star);
		star.localEulerAngles = Vector3.zero;
		star.localScale = starScale * 3;
		CommonUtil.SetActiveSelf(star.gameObject, true);
		Go.to(star, 0.3f, new GoTweenConfig().scale(starScale));
	}

	/// <summary>
	/// Marks the star hidden, grows it to 3 times while spinning from 180 to 360 degrees over 0.3
	/// s, and then deactivates it.
	/// </summary>
	private void hideStar(int id) {
		if (starState[id] < 0) return;
		starState[id] = -1;
		Transform star = null;
		if (id == 0) {
			star = star1;
		}else if (id == 1) {
			star = star2;
		}else {
			star = star3;
		}
		Go.killAllTweensWithTarget(star);
		Go.to(star, 0.3f, new GoTweenConfig().scale(starScale * 3));
		Vector3 tmp = Vector3.zero;
		tmp.z = 180;
		star.localEulerAngles = tmp;
		tmp.z = 360;
		Go.to(star, 0.3f, new GoTweenConfig().localEulerAngles(tmp)).setOnCompleteHandler(delegate(AbstractGoTween c) {
			CommonUtil.SetActiveSelf(star.gameObject, false);
		});
	}

	//for reset
	public void hideAllStar() {
		// Empties the star bar, marks all stars unshown, and stops their tweens before
		// deactivating them, so that a pending hide handler does not run later.
		Vector3 tmp = starBarScale;
		tmp.x = 0;
		starBar.localScale = tmp;
		for (int i=starState.Length-1; i>=0; --i) {
			starState[i] = -1;
		}
		Go.killAllTweensWithTarget(star1);
		Go.killAllTweensWithTarget(star2);
		Go.killAllTweensWithTarget(star3);
		CommonUtil.SetActiveSelf(star1.gameObject, false);
		CommonUtil.SetActiveSelf(star2.gameObject, false);
		CommonUtil.SetActiveSelf(star3.gameObject, false);
	}

	/// <summary>
	/// Forced tutorial for one tool. It shows the dark mask and pauses the game, whitens the tool's
	/// button, and starts a blink loop with no count limit. Only OnClick's forced branch undoes
	/// this.
	/// </summary>
	public void showForceHelp(bool isMagnet) {
		// Forced help is not shown again while the mask is already up. forceHelpTip shows at 1.4
		// times its own size.
		if (CommonUtil.GetActive(forceHelpBg.gameObject)) return;
		CommonUtil.SetActiveSelf(forceHelpBg.gameObject, true);
		// The pause is lifted by Game.instance.resume in OnClick's forced branch once the tool is
		// tapped.
		Game.instance.pause(false);
		Go.killAllTweensWithTarget(forceHelpBg);
		forceHelpBg.alpha = 0.5f;
		stopForceTip = false;
		if (isMagnet) {
			if (forceHelpTip != null) {
				CommonUtil.SetActiveSelf(forceHelpTip.gameObject, true);
				forceHelpTip.gotoAndStop(0);
				forceHelpTip.transform.localScale = forceHelpTipScale * 1.4f;
			}
			magnetForceTipped = true;
			// Shows one more than the stock, because the forced use in OnClick does not take from
			// the stock. The label then drops to the real count, which looks like one was used.
			magnetNum.text = "X" + (LocalDB.magnetCount + 1);
			magnetBg.color = Color.white;
			CommonUtil.SetActiveSelf(magnetTip.gameObject, true);
			showMagnetTip(false);
		}else {
			if (forceHelpTip != null) {
				CommonUtil.SetActiveSelf(forceHelpTip.gameObject, true);
				forceHelpTip.gotoAndStop(1);
				forceHelpTip.transform.localScale = forceHelpTipScale * 1.4f;
			}
			shieldForceTipped = true;
			shieldNum.text = LocalDB.shieldCount + 1 + "X";
			shieldBg.color = Color.white;
			CommonUtil.SetActiveSelf(shieldTip.gameObject, true);
			showShieldTip(false);
		}
	}

	/// <summary>
	/// Redraws the magnet for a use started elsewhere: the new count, a grey button, and any hint
	/// loop stopped through the 100 count.
	/// </summary>
	public void useMagnet() {
		magnetNum.text = "X" + LocalDB.magnetCount;
		magnetBg.color = Color.gray;
		magnetTipCount = 100;
	}
	
	/// <summary>
	/// A pooled floating text. It rises and fades for one second of fixed steps, then deactivates
	/// and returns itself to GameUI's pool.
	/// </summary>
	internal class TextTip {
		/// <summary>
		/// Yellow for normal score text, and red for life loss chosen with goodTip false.
		/// </summary>
		private static Color color = new Color(1, 0.9f, 0, 1);
		private static Color lifeColor = new Color(1, 0.15f, 0.15f, 1);
		private UILabel label = null;
		private Transform trans = null;
		private float showTime = 0;
		private UISprite tip = null;
		/// <summary>
		/// The transform is parented under GameUI and centred. Only life-score tips go to pos, and
		/// any other tip ignores it.
		/// </summary>
		public TextTip(Transform textTrans, string text, Vector3 pos, bool goodTip, bool lifeScore) {
			label = textTrans.Find("Score").GetComponent<UILabel>();
			label.alpha = 1;
			tip = textTrans.Find("Tip").GetComponent<UISprite>();
			tip.alpha = 1;
			label.text = text;
			if (goodTip) {
				label.color = color;
			}else {
				label.color = lifeColor;
			}
			textTrans.parent = GameUI.instance.transform;
			if (textTrans.GetComponent<UIPanel>() != null) {
				Destroy(textTrans.GetComponent<UIPanel>());
			}
			// World position is zeroed and then local position, so the tip ends up at its parent's
			// origin whatever the prefab held.
			textTrans.position = Vector3.zero;
			textTrans.localPosition = Vector3.zero;
			if (lifeScore) {
				textTrans.localPosition = pos;
			}
			trans = textTrans;
			CommonUtil.SetActiveRecursively(textTrans.gameObject, true);
			showTime = 0;
		}
		
		/// <summary>
		/// Each fixed step the tip rises 0.2 and the label fades 0.01 while the icon fades 0.005.
		/// At 50 steps a second the label is near 0.5 alpha when the second ends.
		/// </summary>
		public void update() {
			if (showTime < 1) {
				Vector3 tmpPos = trans.localPosition;
				tmpPos.y += 0.2f;
				trans.localPosition = tmpPos;
				label.alpha -= 0.01f;
				tip.alpha -= 0.005f;
				showTime += Time.fixedDeltaTime;
			}else {
				CommonUtil.SetActiveRecursively(trans.gameObject, false);
				GameUI.instance.recycleText(this);
			}
		}

		/// <summary>
		/// Same setup as the constructor, for a tip reused from the pool that is already parented
		/// under GameUI.
		/// </summary>
		public void reset(string text, Vector3 pos, bool goodTip, bool lifeScore) {
			label.text = text;
			label.alpha = 1;
			tip.alpha = 1;
			if (goodTip) {
				label.color = color;
			}else {
				label.color = lifeColor;
			}
			trans.position = Vector3.zero;
			trans.localPosition = Vector3.zero;
			if (lifeScore) {
				trans.localPosition = pos;
			}
			CommonUtil.SetActiveRecursively(trans.gameObject, true);
			showTime = 0;
		}
	}
}
