// The scene table: per scene, what the host must create (the root objects with the scripts that
// nothing else creates or looks up) and the inspector values the scripts read without a check.
// Everything else is a blank placeholder that the engine fills on demand.
using System;
using UnityEngine;

public static class SceneTable
{
    static SceneTable()
    {
        // The project's layers, as its tag manager lists them.
        LayerMask.Define(8, "Player");
        LayerMask.Define(9, "Cube");
        LayerMask.Define(10, "Ornament");
        LayerMask.Define(11, "Prop");
    }

    public static bool Build(string scene)
    {
        switch (scene)
        {
            case "Splash":
                Root("Splash", typeof(SplashTelecom), typeof(AsyncLoader), typeof(TaltetixInit));
                return true;
            case "SplashTV":
                Root("SplashTV", typeof(SplashTV), typeof(AsyncLoader), typeof(InitTaltetix));
                return true;
            case "SplashYiDongMM":
                Root("SplashYiDongMM", typeof(SplashYiDongMM), typeof(AsyncLoader), typeof(InitTaltetix));
                return true;
            case "MainMenu":
                Common();
                MainMenu();
                return true;
            case "SelectLevel":
                Common();
                SelectLevel();
                return true;
            case "Shop":
                Common();
                Shop();
                return true;
            case "Payment":
                Common();
                Payment();
                return true;
            case "lv0":
            case "lv1":
            case "lv2":
                Common();
                Level();
                return true;
            default:
                return false;
        }
    }

    static GameObject Root(string name, params Type[] scripts)
    {
        GameObject go = GameObject.Placeholder(name);
        foreach (Type t in scripts) go.AddComponent(t);
        return go;
    }

    /// <summary>A child at the path, with the given scripts.</summary>
    static GameObject Node(Transform parent, string path, params Type[] scripts)
    {
        GameObject go = path == "" ? parent.gameObject : parent.Find(path).gameObject;
        foreach (Type t in scripts) go.AddComponent(t);
        return go;
    }

    static T Add<T>(Transform parent, string path) where T : Component
    {
        return Node(parent, path, typeof(T)).GetComponent<T>();
    }

    static Transform At(Transform t, float x, float y, float z)
    {
        t.localPosition = new Vector3(x, y, z);
        return t;
    }

    static BoxCollider Box(Transform t, float w, float h)
    {
        BoxCollider box = t.gameObject.AddComponent<BoxCollider>();
        box.size = new Vector3(w, h, 1);
        return box;
    }

    /// <summary>What every screen holds: the sound manager and the two UI roots with their panels
    /// and UI cameras. A screen the player starts at also starts the native bridge, as the splash
    /// would have (InitTaltetix does nothing once the bridge runs).</summary>
    static void Common()
    {
        if (UnityEngine.Object.FindObjectOfType(typeof(TaltetixListener)) == null) Root("Taltetix", typeof(InitTaltetix));
        Root("SoundManager", typeof(SoundManager));
        UIRoot("UIRoot");
        UIRoot("Popup");
    }

    static Transform UIRoot(string name)
    {
        GameObject root = Root(name, typeof(UIPanel));
        Node(root.transform, "Camera", typeof(Camera), typeof(UICamera));
        return root.transform.Find("Camera/Anchor");
    }

    static Transform Anchor(string root) { return GameObject.Find("/" + root + "/Camera/Anchor").transform; }

    /// <summary>A dialog, saved hidden, with its backdrop art (a widget, so the panel counts it
    /// while it shows) and the buttons it answers to.</summary>
    static GameObject Dialog(string name, Type script, params string[] buttons)
    {
        GameObject go = Node(Anchor("Popup").Find("Popup"), name, script);
        go.AddComponent<UISprite>();
        Buttons(go.transform, buttons);
        go.SetActive(false);
        return go;
    }

    static void Buttons(Transform parent, params string[] names)
    {
        foreach (string name in names) parent.Find(name);
    }

    /// <summary>A number drawn with digit sprites: the AnimNum and its digit template, whose
    /// animation holds the ten digits.</summary>
    static void Digits(Transform parent, params string[] paths)
    {
        foreach (string path in paths)
        {
            AnimNum num = Add<AnimNum>(parent, path);
            num.NumTrans = num.transform.Find("Digit");
            num.NumTrans.gameObject.AddComponent<UISpriteAnimation>().atlasFrames = 10;
        }
    }

    /// <summary>The gift offer, the shop's not-enough-gold question and the slot machine.</summary>
    static void ShopDialogs()
    {
        Dialog("GoldNoEnough", typeof(GoldNoEnough), "Yes", "No");
        SlotDlg slot = Dialog("SlotDlg", typeof(SlotDlg), "StartGo", "CloseBtn", "GiftBox").GetComponent<SlotDlg>();
        Digits(slot.transform, "Gold/GoldNum");
        // Rarest prize first: slotGo takes the first threshold (100 - chance) the roll reaches.
        slot.itemReward = new[] { SlotDlg.ITEM_TYPE.goldX5000, SlotDlg.ITEM_TYPE.magnetX2, SlotDlg.ITEM_TYPE.shieldX2,
            SlotDlg.ITEM_TYPE.magnetX1, SlotDlg.ITEM_TYPE.shieldX1, SlotDlg.ITEM_TYPE.goldX1000,
            SlotDlg.ITEM_TYPE.goldX500, SlotDlg.ITEM_TYPE.goldX100 };
        slot.itemProb = new[] { 2, 5, 5, 15, 15, 30, 60, 100 };
        slot.itemList = new GameObject[slot.itemReward.Length];
        for (int i = 0; i < slot.itemList.Length; i++) slot.itemList[i] = slot.transform.Find("Items/" + slot.itemReward[i]).gameObject;
        slot.initPosItem = new Transform[5];
        for (int i = 0; i < 5; i++) slot.initPosItem[i] = At(slot.transform.Find("Slots/Slot" + i), (i - 2) * 100, 0, 0);
        slot.transform.Find("Select/Obj").gameObject.AddComponent<UISpriteAnimation>().atlasFrames = 4;
        Dialog("GiftDlg", typeof(GiftDlg), "Buy", "Cancel");
    }

    /// <summary>The music and sound sliders of a dialog, each a 300 wide bar, clear of the buttons
    /// at its centre.</summary>
    static void Bars(GameObject dialog)
    {
        foreach (string bar in new[] { "MusicBar", "SoundBar" })
            Box(At(Add<UISlider>(dialog.transform, bar).transform, 0, bar == "MusicBar" ? 60 : -60, 0), 300, 40);
    }

    static void SettingDialog()
    {
        GameObject setting = Dialog("Setting", typeof(SettingDlg), "Slip", "Gravity");
        Box(setting.transform, 600, 400);
        Bars(setting);
    }

    static void MainMenu()
    {
        MainMenu menu = Add<MainMenu>(Anchor("UIRoot"), "MainMenu");
        Buttons(menu.transform, "Review");
        AutoBalloonScale pulse = Add<AutoBalloonScale>(menu.transform, "Play");
        pulse.auto = false;
        pulse.MaxScale = new Vector3(1.15f, 1.15f, 1);
        pulse.MinScale = new Vector3(0.95f, 0.95f, 1);

        // The menu backdrop: a camera rig running over three recycled road tiles.
        GameObject backdrop = Root("MenuScene");
        SceneRun run = backdrop.AddComponent<SceneRun>();
        run.move = At(backdrop.transform.Find("Move"), 0, 0, -50);
        run.car = run.move.Find("Car");
        run.car_move_x_range = new Vector2(-4, 4);
        for (int i = 0; i < 3; i++)
        {
            Transform tile = At(backdrop.transform.Find("Scene" + i), 0, 0, i * 100);
            tile.Find("Body").gameObject.AddComponent<MeshRenderer>().transform.localScale = new Vector3(20, 1, 100);
            run.scenes.Add(tile);
            run.ornaments.Add(At(backdrop.transform.Find("Ornament" + i), 12, 0, i * 100));
        }
        run.wheels = new Transform[4];
        for (int i = 0; i < 4; i++) run.wheels[i] = run.car.Find("Wheel" + i);
        menu.sceneRun = run;

        Dialog("ExitDlg", typeof(ExitDlg), "Yes", "No");
        SettingDialog();
        Dialog("ReviewDlg", typeof(ReviewDlg), "Yes", "No");
        Dialog("GiftDlg", typeof(GiftDlg), "Buy", "Cancel");
    }

    static void SelectLevel()
    {
        SelectLevel select = Add<SelectLevel>(Anchor("UIRoot"), "SelectLevel");
        // The buttons stand outside the strip that a press starts to drag.
        At(select.transform.Find("Back"), -340, 200, 0);
        At(select.transform.Find("Shop"), 340, 200, 0);
        At(select.transform.Find("Left"), -380, 0, 0);
        At(select.transform.Find("Right"), 380, 0, 0);
        // The three pages' 3D scenes, 20 apart in z, and the strip the level items scroll on.
        GameObject scenes = Root("Scenes");
        select.scenes = scenes.transform;
        select.neighbourScene = new[] { At(scenes.transform.Find("Scene0"), 0, 0, 0), At(scenes.transform.Find("Scene1"), 0, 0, 20) };
        select.scrollLevel = select.transform.Find("Levels");
        Box(select.scrollLevel, 700, 300);
        Digits(select.transform, "Gold", "Star", "SceneLock/CurStar", "SceneLock/NeedStar", "Levels/Item");
        At(select.scrollLevel.Find("Item"), -240, 80, 0);
        At(select.scrollLevel.Find("ItemX"), -120, 80, 0);
        At(select.scrollLevel.Find("ItemY"), -240, -20, 0);
        Dialog("GiftDlg", typeof(GiftDlg), "Buy", "Cancel");
    }

    static void Shop()
    {
        Shop shop = Add<Shop>(Anchor("UIRoot"), "Shop");
        Transform t = shop.transform;
        Buttons(t, "Back");
        shop.carContent = t.Find("CarContent").gameObject;
        shop.weaponContent = t.Find("WeaponContent").gameObject;
        shop.bankContent = t.Find("BankContent").gameObject;
        Buttons(shop.bankContent.transform, "Item1/Bank1", "Item2/Bank2", "Item3/Bank3");
        Digits(t, "CarGoldBuy/GoldNum", "ShowAllBtn/TotalGold/GoldNum", "OnlyCarWeapon/TotalGold/GoldNum",
            "BankContent/Item1/GoldNum", "BankContent/Item2/GoldNum", "BankContent/Item3/GoldNum",
            "WeaponUpgrade/UpgradeBtn/GoldNum", "WeaponGoldBuy/GoldNum", "PropContent/Magnet/MagnetBuy/GoldNum",
            "PropContent/Shield/ShieldBuy/GoldNum", "PropContent/SlotBox/BoxBuy/GoldNum");
        Buttons(t.Find("ShowAllBtn"), "Box");
        // The carousel: each car and weapon stands in a slot of its own position, angle and scale;
        // five cars, and the secret car (car 5) in a sixth slot once Shop.Start adds it.
        for (int i = 0; i < 5; i++)
            shop.cars.Add(Add<AutoRotate>(At(shop.carContent.transform.Find("Car" + i), (i - 2) * 200, 0, 0), ""));
        shop.weapons = new AutoRotate[5];
        for (int i = 0; i < 5; i++)
            shop.weapons[i] = Add<AutoRotate>(At(shop.weaponContent.transform.Find("Weapon" + i), (i - 2) * 200, 0, 0), "");
        shop.secretCar = At(t.Find("SecretCar"), 600, 0, 0);
        shop.secretCar.gameObject.AddComponent<AutoRotate>();
        ShopDialogs();
    }

    static void Payment()
    {
        UIRoot("Payment");
        GameObject dialog = Node(Anchor("Payment"), "Payment/PaymentDlg", typeof(PaymentDlg));
        dialog.AddComponent<UISprite>();
        Buttons(dialog.transform, "SecondPage/Pay");
    }

    static void Level()
    {
        // The race camera: behind and above the car, its backdrop "Bg" far ahead (where the
        // track's pieces and props are laid out).
        GameObject cam = Root("Main Camera", typeof(Camera));
        cam.tag = "MainCamera";
        At(cam.transform, 0, 8, -14).localEulerAngles = new Vector3(20, 0, 0);
        At(cam.transform.Find("Bg"), 0, 0, 120);
        GameUI ui = Add<GameUI>(Anchor("UIRoot"), "GameUI");
        Buttons(ui.transform, "Pause", "Help");
        Digits(ui.transform, "StartLevel/SubLevel");
        // The progress icon travels up the bar, which is centred on zero.
        At(ui.transform.Find("Percent/Icon"), 0, -100, 0);
        ui.tomatoPrefeb = ((GameObject)Resources.Load("UI/Tomato")).transform;
        ui.balloonPrefeb = ((GameObject)Resources.Load("UI/Balloon")).transform;
        ui.textPrefeb = ((GameObject)Resources.Load("UI/TextTip")).transform;
        Root("Game", typeof(Game));

        GameObject pause = Dialog("Pause", typeof(PauseDlg), "Resume", "Restart", "Menu", "GiftBox", "Slip", "Gravity");
        Digits(pause.transform, "SubLevel");
        Bars(pause);
        CompleteDlg complete = Dialog("Complete", typeof(CompleteDlg), "Next", "Restart", "Menu").GetComponent<CompleteDlg>();
        complete.CompleteEffect = complete.transform.Find("EffectCamera/Effect").gameObject;
        Digits(complete.transform, "SubLevel");
        Digits(Dialog("Failed", typeof(FailedDlg), "Menu", "Restart", "CheckOut").transform, "SubLevel");
        Dialog("Help", typeof(HelpDlg)).transform.Find("Detail").gameObject.AddComponent<UISpriteAnimation>().atlasFrames = 16;
        MagnetNoEnough magnet = Dialog("MagnetNoEnough", typeof(MagnetNoEnough), "Close").GetComponent<MagnetNoEnough>();
        magnet.magnetModel1 = magnet.transform.Find("EffectCamera/Models/Model1");
        magnet.magnetModel2 = magnet.transform.Find("EffectCamera/Models/Model2");
        magnet.magnetModel3 = magnet.transform.Find("EffectCamera/Models/Model3");
        Digits(magnet.transform, "Buy1/GoldNum1", "Buy2/GoldNum2", "Buy3/GoldNum3");
        ShieldNoEnough shield = Dialog("ShieldNoEnough", typeof(ShieldNoEnough), "Close").GetComponent<ShieldNoEnough>();
        shield.shieldModel1 = shield.transform.Find("EffectCamera/Models/Model1");
        shield.shieldModel2 = shield.transform.Find("EffectCamera/Models/Model2");
        shield.shieldModel3 = shield.transform.Find("EffectCamera/Models/Model3");
        Digits(shield.transform, "Buy1/GoldNum1", "Buy2/GoldNum2", "Buy3/GoldNum3");
        Digits(Dialog("Revive", typeof(ReviveDlg), "Buy", "Close").transform, "GoldNum");
        Dialog("ReviewDlg", typeof(ReviewDlg), "Yes", "No");
        Dialog("AllHelp", typeof(AllHelp), "Left", "Right", "Close").transform.Find("Detail").gameObject.AddComponent<UISpriteAnimation>().atlasFrames = 16;
        // The secret car is drawn by an effect camera over a dimmed backdrop.
        SecretCarDlg secretCar = Dialog("SecretCarDlg", typeof(SecretCarDlg), "Buy", "Close").GetComponent<SecretCarDlg>();
        secretCar.secretCarTrans = secretCar.transform.Find("EffectCamera/SecretCar");
        secretCar.bg = Add<UISprite>(Anchor("Popup").Find("Popup"), "Backdrop");
        secretCar.bg.gameObject.SetActive(false);
        ShopDialogs();
    }
}
