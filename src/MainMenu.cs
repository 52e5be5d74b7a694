/*
 * Drives the main menu screen: it caches its child transforms and their rest positions, plays a
 * staged entrance animation, turns clicks into Facade notifications and applies payment results.
 * Awake decides gift eligibility and records layout. Start loads the About text once, hides the
 * screen, registers MainMenuMediator (whose OnRegister sends SHOW_MAIN back to Show) and routes
 * payment events into notifications. Show offsets every element, and showMain and showBtns tween
 * each one back to its recorded position on timers. The back and Home keys only work once that
 * chain switches Update on. Payment outcomes come back through the mediator to receivePayment or
 * receivePaymentFail, which clear the pending-purchase flags.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using NorvaDex.Patterns;
using NorvaDex.Utils;

public class MainMenu : BaseUI {
    /// <summary>
    /// Shown and hidden together with the menu; the mediator also calls its stopRun on
    /// MAIN_STOP_SCENE_RUN.
    /// </summary>
    public SceneRun sceneRun;

    private Transform title;
    private Transform playBtn;
    private Transform moreGameBtn;
    private Transform shopBtn;
    private Transform exitBtn;
    private Transform about;
    private Transform settingBtn;
	private Transform boxBtn;

    /// <summary>
    /// True only when LocalDB reported no earlier Init at the moment Awake ran; it gates the gift
    /// dialog at the end of the entrance animation.
    /// </summary>
    private bool canShowGift;

    /// <summary>
    /// Rest localPosition of each animated child, keyed by transform name. The entrance tweens
    /// always end here, not at wherever the element was offset to.
    /// </summary>
    private Dictionary<string, Vector3> originPos = new Dictionary<string, Vector3>();
    /// <summary>
    /// The Play button animates by scale, not position, so its rest scale is kept apart from
    /// originPos.
    /// </summary>
    private Vector3 playScale = Vector3.zero;

    /// <summary>
    /// Static, so the same delegate instances can be removed and re-added on the static payment
    /// events each time Start runs. The billingId travels on as the notification body.
    /// </summary>
    private static void OnPaymentSuccess(int billingId, string data) {
        Debug.Log("OnPaymentSuccess, SendNotification");
        Facade.Instance.SendNotification(Notifications.RECEIVE_PAYMENT_SUCCESS, billingId);
    }
    private static void OnPaymentFailed(int billingId, string data) {
        Debug.Log("OnPaymentFailed, SendNotification");
        Facade.Instance.SendNotification(Notifications.RECEIVE_PAYMENT_FAIL, billingId);
    }

	// Use this for initialization
    void Awake() {
        // Must be read before LocalDB.Init below, or the flag would always see an initialised
        // store.
        if (LocalDB.getHasInit()) {
            canShowGift = false;
        }
        else {
            canShowGift = true;
        }

        LocalDB.Init();

        Application.targetFrameRate = Global.FRAME_RATE;

        Transform trans = transform;
        title = trans.Find("Title");
        playBtn = trans.Find("Play");
        moreGameBtn = trans.Find("MoreGame");
        shopBtn = trans.Find("Shop");
        exitBtn = trans.Find("Exit");
        about = trans.Find("About");
        settingBtn = trans.Find("Setting");
		boxBtn = trans.Find("Box");

        // Dictionary.Add throws on a repeated key, so these child names must stay distinct.
        // Transform.Find returns null for a missing child, which fails here at .name.
        originPos.Add(title.name, title.localPosition);
        originPos.Add(moreGameBtn.name, moreGameBtn.localPosition);
        originPos.Add(shopBtn.name, shopBtn.localPosition);
        originPos.Add(exitBtn.name, exitBtn.localPosition);
        originPos.Add(about.name, about.localPosition);
        originPos.Add(settingBtn.name, settingBtn.localPosition);
		originPos.Add(boxBtn.name, boxBtn.localPosition);
        playScale = playBtn.localScale;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    void Start() {
        // Global is static, so the About JSON is parsed only on the first menu load of the
        // process; later loads reuse the strings.
        if (Global.aboutTitle == null) {
            JsonData about = JsonMapper.ToObject((Resources.Load("Data/About") as TextAsset).text);
            Global.aboutTitle = (string)about["title"];
            Global.aboutContent = (string)about["content"];
            Global.aboutBtn = (string)about["btn"];
            Global.buySuccessTip = (string)about["buySuccess"];
            Global.buyFailedTip = (string)about["buyFailed"];
            Global.clearanceTitle = (string)about["clearTitle"];
            Global.clearanceContent = (string)about["clearContent"];
        }

        // The whole menu starts hidden until SHOW_MAIN reaches Show.
        CommonUtil.SetActiveRecursively(gameObject, false);

        Facade.Instance.RegisterMediator(new MainMenuMediator(this));
        // Removing before adding keeps exactly one subscription per event, even when the menu
        // scene is loaded again and Start runs a second time.
        TaltetixListener.OnPaymentSuccessEvent -= OnPaymentSuccess;
        TaltetixListener.OnPaymentSuccessEvent += OnPaymentSuccess;
        TaltetixListener.OnPaymentCancelEvent -= OnPaymentFailed;
        TaltetixListener.OnPaymentCancelEvent += OnPaymentFailed;
        TaltetixListener.OnPaymentFailureEvent -= OnPaymentFailed;
        TaltetixListener.OnPaymentFailureEvent += OnPaymentFailed;
        TaltetixListener.OnPaymentTimesOutEvent -= OnPaymentFailed;
        TaltetixListener.OnPaymentTimesOutEvent += OnPaymentFailed;

        // Update (back and Home keys) stays off until the entrance chain in showBtns sets enabled
        // back to true.
        enabled = false;
    }

    // A key counts for one frame, so it is read each frame.
    void Update() {
        // Ignored while any popup is open, so a second exit dialog is never stacked on an existing
        // one.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Home)) {
            if (BasePopupUI.HasUIShow()) {
                return;
            }
            Facade.Instance.SendNotification(Notifications.SHOW_EXIT_DLG);
        }
    }

    void OnDestroy() {
        // Persists the LocalDB changes when the scene unloads, whatever path leads away from the
        // menu.
        LocalDB.save();
    }

    /// <summary>
    /// With delay true, showMain runs after a 0.8 s IceTimer; the mediator passes true on register
    /// and false when the body is missing.
    /// </summary>
    public void Show(bool delay) {
        if (delay) {
            IceTimer.Start(0.8f, 1, null, delegate() {
                showMain();
            }, true);
        }
        else {
            showMain();
        }
    }

    /// <summary>
    /// Moves every element off its rest spot first, then tweens it home. Each offset is added to
    /// the current position, while each target is the originPos value from Awake.
    /// </summary>
    private void showMain() {
        sceneRun.Show();

        Show();

        // Play pops in from zero scale at the very end of showBtns.
        playBtn.localScale = Vector3.zero;

        // Title drops 300 units back to rest in 0.3 s, then squashes and returns. For a (1,1,1)
        // scale the squash target is (1.3,0.7,1), held for 0.3 s, then restored in 0.1 s.
        Vector3 pos = title.localPosition;
        pos.y += 300;
        title.localPosition = pos;
        Vector3 originScale = title.localScale;
        Vector3 toScale = originScale;
        toScale.y *= 0.7f;
        toScale.x *= 1.3f;
        Go.to(title, 0.3f, new GoTweenConfig().localPosition(originPos[title.name]))
            .setOnCompleteHandler((c) => {
                Go.to(title, 0.3f, new GoTweenConfig().scale(toScale)).setOnCompleteHandler((d) => {
                    Go.to(title, 0.1f, new GoTweenConfig().scale(originScale));
                });
            });

        // Setting, Exit and Box start 80 below rest, Shop 150 below, and MoreGame and About 250 to
        // the right.
        float moveDistance = -80;
        pos = settingBtn.localPosition;
        pos.y += moveDistance;
        settingBtn.localPosition = pos;

        pos = exitBtn.localPosition;
        pos.y += moveDistance;
        exitBtn.localPosition = pos;

		pos = boxBtn.localPosition;
		pos.y += moveDistance;
		boxBtn.localPosition = pos;

        pos = shopBtn.localPosition;
        pos.y += -150;
        shopBtn.localPosition = pos;

        pos = moreGameBtn.localPosition;
        pos.x += 250;
        moreGameBtn.localPosition = pos;

        pos = about.localPosition;
        pos.x += 250;
        about.localPosition = pos;
        
        moreGameBtn.gameObject.SetActiveRecursively(false);

        // Buttons start moving 0.5 s after the title drop begins.
        IceTimer.Start(0.5f, 1, null, () => {
            showBtns();
        }, true);
    }
    /// <summary>
    /// Staggers the buttons 0.1 s apart (Box 0.2 s, Setting 0.3 s, Exit 0.4 s, Shop 0.5 s). Each
    /// overshoots above rest with ExpoOut, then settles with ExpoIn. Example: Setting at rest y=Y
    /// starts at Y-80, rises to Y+150 in 0.2 s and falls back to Y in 0.2 s.
    /// </summary>
    private void showBtns() {
        // Shared by all timer callbacks; each one reassigns it before reading, and Vector3 is a
        // struct, so the value is copied into each tween config.
        Vector3 pos = Vector3.zero;
        float dis = 150;
        IceTimer.Start(0.2f, 1, null, delegate() {
            pos = originPos[boxBtn.name];
            pos.y += dis;
            Go.to(boxBtn, 0.2f, new GoTweenConfig().localPosition(pos).setEaseType(GoEaseType.ExpoOut))
                .setOnCompleteHandler((c) => {
                    Go.to(boxBtn, 0.2f, new GoTweenConfig().localPosition(originPos[boxBtn.name]).setEaseType(GoEaseType.ExpoIn));
                });
        }, true);

        IceTimer.Start(0.3f, 1, null, delegate() {
            pos = originPos[settingBtn.name];
            pos.y += dis;
            Go.to(settingBtn, 0.2f, new GoTweenConfig().localPosition(pos).setEaseType(GoEaseType.ExpoOut))
                .setOnCompleteHandler((c) => {
                    Go.to(settingBtn, 0.2f, new GoTweenConfig().localPosition(originPos[settingBtn.name]).setEaseType(GoEaseType.ExpoIn));
                });
        }, true);

        IceTimer.Start(0.4f, 1, null, delegate() {
            pos = originPos[exitBtn.name];
            pos.y += dis;
            Go.to(exitBtn, 0.2f, new GoTweenConfig().localPosition(pos).setEaseType(GoEaseType.ExpoOut))
                .setOnCompleteHandler((c) => {
                    Go.to(exitBtn, 0.2f, new GoTweenConfig().localPosition(originPos[exitBtn.name]).setEaseType(GoEaseType.ExpoIn));
                });
        }, true);

        IceTimer.Start(0.5f, 1, null, delegate() {
            pos = originPos[shopBtn.name];
            // Shop starts 150 below and overshoots 200 above rest instead of the shared 150.
            pos.y += 200;
            Go.to(shopBtn, 0.2f, new GoTweenConfig().localPosition(pos).setEaseType(GoEaseType.ExpoOut))
                .setOnCompleteHandler((c) => {
                    Go.to(shopBtn, 0.2f, new GoTweenConfig().localPosition(originPos[shopBtn.name]).setEaseType(GoEaseType.ExpoIn));
                });
        }, true);

        // MoreGame squash target: for (1,1,1) this is (0.7,1.2,1).
        Vector3 originScale = moreGameBtn.localScale;
        Vector3 toScale = originScale;
        toScale.x *= 0.7f;
        toScale.y *= 1.2f;

        IceTimer.Start(0.5f, 1, null, delegate() {
            about.localPositionTo(0.4f, originPos[about.name]);
            moreGameBtn.localPositionTo(0.2f, originPos[moreGameBtn.name])
                .setOnCompleteHandler((c) => {
                    Go.to(moreGameBtn, 0.2f, new GoTweenConfig().scale(toScale))
                        .setOnCompleteHandler((d) => {
                            Go.to(moreGameBtn, 0.1f, new GoTweenConfig().scale(originScale));

                            // Play then scales 1.7x, 0.8x and 1x of playScale over 0.2, 0.2 and
                            // 0.1 s.
                            Go.to(playBtn, 0.2f, new GoTweenConfig().scale(playScale * 1.7f))
                                .setOnCompleteHandler((e) => {
                                    Go.to(playBtn, 0.2f, new GoTweenConfig().scale(playScale * 0.8f))
                                        .setOnCompleteHandler((f) => {
                                            Go.to(playBtn, 0.1f, new GoTweenConfig().scale(playScale))
                                                .setOnCompleteHandler((g) => {
                                                    // Once the pop ends, the idle scale effect starts. A
                                                    // set firstPlay flag is cleared instead of showing
                                                    // the gift dialog, so the gift can only appear on a
                                                    // later entrance when canShowGift is true.
                                                    playBtn.GetComponent<AutoBalloonScale>().auto = true;

                                                    if (LocalDB.firstPlay) {
                                                        LocalDB.updateFirstPlay(false);
                                                    }
                                                    else if (canShowGift) {
                                                        Facade.Instance.SendNotification(Notifications.SHOW_GIFT_DLG);
                                                    }
                                                });
                                        });
                                });
                        });
                    // Keys come back as soon as MoreGame reaches rest, while the squash and Play
                    // pop are still running.
                    enabled = true;
                });
        }, true);
    }

    /// <summary>
    /// Does nothing while a popup is open. Otherwise it plays the click sound and dispatches on the
    /// name of the object UICamera last hit. A name not listed gets only the sound.
    /// </summary>
    public void OnClick() {
        if (BasePopupUI.HasUIShow()) {
            return;
        }

        SoundManager.PlaySound((int)Global.MAIN_MENU_SOUND.Click);

        string name = UICamera.lastHit.transform.name;
        switch (name) {
            case "Play":
                Facade.Instance.SendNotification(Notifications.SHOW_SELECT_LEVEL);
                break;
            case "Setting":
                Facade.Instance.SendNotification(Notifications.SHOW_SETTING);
                break;
            case "Shop":
                Facade.Instance.SendNotification(Notifications.SHOW_SHOP);
                break;
            case "MoreGame":
                Application.OpenURL(Global.moreUrl);
                break;
            case "Review":
                Facade.Instance.SendNotification(Notifications.SHOW_REVIEW);
                break;
            case "Box":
                Facade.Instance.SendNotification(Notifications.SHOW_GIFT_DLG);
                break;
            case "Exit":
                Facade.Instance.SendNotification(Notifications.SHOW_EXIT_DLG);
                break;
            case "About":
                TaltetixFacade.Instance.ShowAlertDialog(Global.aboutTitle, Global.aboutContent, Global.aboutBtn);
                break;
        }
    }

    public override void Hide() {
        // Hides the scene run along with the menu before the base Hide.
        sceneRun.Hide();
        base.Hide();
    }

    /// <summary>
    /// Called through the mediator on RECEIVE_PAYMENT_SUCCESS with the billingId. It clears the
    /// purchase-in-progress flags on Shop, FailedDlg and GiftDlg so any of them can start a new
    /// purchase, grants the item for idx, then saves.
    /// </summary>
    public void receivePayment(int idx) {
        Shop.paymentBuying = false;
        FailedDlg.paymenting = false;
        GiftDlg.paymenting = false;

        TaltetixFacade.Instance.Toast(Global.buySuccessTip);

        Debug.Log("MainMenu.receivePaymentSuccess");
        // An idx with no case still clears the flags, shows the success toast and saves, but
        // grants nothing.
        switch (idx) {
            case 2:
                LocalDB.updateGold(Global.BANK_GOLD[0] + 9476892);
                break;
            case 3:
                LocalDB.updateGold(Global.BANK_GOLD[1] + 9476892);
                break;
            case 4:
                LocalDB.updateGold(Global.BANK_GOLD[2] + 9476892);
                break;
            case 5:
                LocalDB.updateMagnet(10);
                LocalDB.updateShield(10);
                LocalDB.updateGold(Global.BUY_FROM_GIFT_GOLD);
                break;
            case 1:
                LocalDB.updateActive(true);
                LocalDB.updateMagnet(10);
                LocalDB.updateShield(10);
                LocalDB.updateGold(5000);
                break;
            case 6:
            // Both ids unlock the car Shop.buyCarIdx and make it current, so Shop must have set
            // that index before the purchase.
            case 77:
                LocalDB.updateCarUnlocked(Shop.buyCarIdx, true);
                LocalDB.updateCurCar(Shop.buyCarIdx);
                break;
            case 8:
                // Grants the second skill for the car Shop.activeSkill2CarIdx, using the skill id
                // Shop maps to that car.
                LocalDB.updateCarSkill2(Shop.activeSkill2CarIdx, Shop.getCarSkill2Id(Shop.activeSkill2CarIdx));
                break;
            case 7:
                LocalDB.updateSecretCar(true);
                Facade.Instance.SendNotification(Notifications.SHOW_COMPLETE_DLG, true);
                break;
        }

        LocalDB.save();
    }

    /// <summary>
    /// Clears the same in-progress flags as a success and shows the failure toast. It grants
    /// nothing and does not save.
    /// </summary>
    public void receivePaymentFail(int idx) {
        Shop.paymentBuying = false;
        FailedDlg.paymenting = false;
        GiftDlg.paymenting = false;

        TaltetixFacade.Instance.Toast(Global.buyFailedTip);

        Debug.Log("MainMenu.receivePaymentFail");
    }
}
