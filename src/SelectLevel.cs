/*
 * Runs a level-select screen whose three pages of level buttons sit side by side on one strip,
 * paged by dragging or by the Left and Right arrows. Awake loads LocalDB and builds every
 * LevelItem from a template before caching the other UI parts. Start registers
 * SelectLevelMediator, whose OnRegister sends SHOW_SELECT_LEVEL back to call Show. Drags, arrow
 * taps and Show all end in setPage, which clamps the page, stores it in the static curBigLevel and
 * moves the strip, page marker and scene backdrop. Tapping an unlocked level stores its page and
 * index in statics and asks the mediator for the shop or gift dialog; the mediator also routes
 * payment results into receivePayment and receivePaymentFail.
 */
using System.Collections.Generic;
using NorvaDex.Interfaces;
using NorvaDex.Patterns;
using NorvaDex.Utils;
using UnityEngine;

public class SelectLevel : BaseUI
{
    /// <summary>
    /// Awake reads only the z gap between these two transforms, and uses it to space the scene
    /// backdrops one page apart.
    /// </summary>
    public Transform[] neighbourScene = new Transform[2];
    private const float ALPHA_DIS = 0.01f;
    /// <summary>
    /// OnClick gives every level item's name this label, so all of them share one switch case.
    /// </summary>
    private const string LEVEL_ITEM_NAME = "123";
    public Transform scrollLevel;
    public Transform scenes;
    /// <summary>
    /// These are static, so the chosen page and level outlive this screen. LevelItem.OnClick writes
    /// both, and setPage writes curBigLevel.
    /// </summary>
    public static int curSubLevel;
    private bool mouseDown;
    private Transform leftBtn;
    private Transform rightBtn;
    private float leftOriginX;
    private float rightOriginX;
    private Transform selectPageIcon;
    private float mouseMinY;
    private float mouseMaxY;
    private float mouseMinX;
    private float mouseMaxX;
    private AnimNum goldNum;
    private AnimNum starNum;
    private UISpriteAnimation bigLevel;
    /// <summary>
    /// Sum of the per-frame drag deltas since the last press; positive means a net drag to the
    /// left. OnClick also reads it to ignore the tap that ends a swipe.
    /// </summary>
    private float scrollDis;
    private GameObject sceneLock;
    private AnimNum curStarNum;
    private AnimNum needStarNum;
    private Vector3 mouseDownPos;
    private Vector3 mouseMoveDis;
    /// <summary>
    /// Strip x for each page (0, -800, -1600), set in initLevels.
    /// </summary>
    private float[] levelsPosX;
    private float btnMoveX;
    private float[] pageIconX;
    private float alphaDis;
    /// <summary>
    /// Backdrop position for each page; the entries differ only in z.
    /// </summary>
    private Vector3[] scenePos;
    /// <summary>
    /// Indexed by page, then by row * LEVEL_COLUMN + column, so LEVEL_ROW * LEVEL_COLUMN must not
    /// exceed 15.
    /// </summary>
    private LevelItem[,] items;
    /// <summary>
    /// A release after a drag longer than this counts as a swipe to another page instead of a snap
    /// back.
    /// </summary>
    private float scrollMinDisX;

    public SelectLevel()
    {
        this.mouseDownPos = Vector3.zero;
        this.mouseMoveDis = Vector3.zero;
        this.levelsPosX = new float[3];
        this.btnMoveX = 0.6f;
        this.pageIconX = new float[3];
        this.alphaDis = ALPHA_DIS;
        this.scenePos = new Vector3[3];
        this.items = new LevelItem[3, 15];
        this.scrollMinDisX = 7f;
    }

    public static int curBigLevel;

    private void Awake()
    {
        // LocalDB must be loaded before initLevels, because each LevelItem constructor reads
        // progress and stars from it to set its lock and star icons.
        LocalDB.Init();
        this.initLevels();
        Transform transform = base.transform;
        this.leftBtn = transform.Find("Left");
        this.leftOriginX = this.leftBtn.localPosition.x;
        this.rightBtn = transform.Find("Right");
        this.rightOriginX = this.rightBtn.localPosition.x;
        // Each backdrop sits pageGap further back in z; with a gap of 100, page 2 gets z = -200
        // and keeps the x and y of scenes.
        float pageGap = Mathf.Abs(this.neighbourScene[1].localPosition.z - this.neighbourScene[0].localPosition.z);
        Transform parent = transform.Find("Page");
        Vector3 localPosition = this.scenes.localPosition;

        for (int i = 0; i < Global.TOTAL_SCENE; i++)
        {
            this.pageIconX[i] = parent.Find("Page" + (i + 1)).localPosition.x;
            localPosition.z = -pageGap * i;
            this.scenePos[i] = localPosition;
        }

        this.selectPageIcon = parent.Find("Select");
        this.goldNum = transform.Find("Gold").GetComponent<AnimNum>();
        this.starNum = transform.Find("Star").GetComponent<AnimNum>();
        this.bigLevel = transform.Find("BigLevel").Find("BigNum").GetComponent<UISpriteAnimation>();
        this.bigLevel.RebuildSpriteList();
        Vector3 size = this.scrollLevel.GetComponent<BoxCollider>().size;
        // The drag area is the scroll collider's box centred on the screen and scaled to pixels.
        // If SCR_WIDTH were 960, size.x 800 and scaleX 1, presses would count only for x between
        // 80 and 880.
        this.mouseMinX = (Global.SCR_WIDTH - size.x) * 0.5f * LocalDB.scaleX;
        this.mouseMaxX = Global.SCR_WIDTH * LocalDB.scaleX - this.mouseMinX;
        this.mouseMinY = (Global.SCR_HEIGHT - size.y) * 0.5f * LocalDB.scaleY;
        this.mouseMaxY = Global.SCR_HEIGHT * LocalDB.scaleY - this.mouseMinY;
        parent = transform.Find("SceneLock");
        this.sceneLock = parent.gameObject;
        this.curStarNum = parent.Find("CurStar").GetComponent<AnimNum>();
        this.needStarNum = parent.Find("NeedStar").GetComponent<AnimNum>();
    }

    private void Start()
    {
        // The mediator's OnRegister sends SHOW_SELECT_LEVEL, so Show first runs from here, after
        // Awake has cached everything Show uses.
        Facade.Instance.RegisterMediator(new SelectLevelMediator(this));
    }

    // A press, a release or a key counts for one frame, so they are read each frame.
    private void Update()
    {
        // The back key goes to the main menu: the mediator removes itself and loads MainMenu.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Facade.Instance.SendNotification(Notifications.SHOW_MAIN);
            return;
        }
        Vector3 mousePosition = Input.mousePosition;
        if (this.mouseDown)
        {
            // The per-frame delta is previous minus current, so dragging left gives a positive x.
            // setPos moves the strip the other way and adds the delta to scrollDis.
            this.mouseMoveDis = this.mouseDownPos - mousePosition;
            this.mouseDownPos = mousePosition;
            this.setPos(this.mouseMoveDis.x);

            // The release frame still applies its last delta before the page snaps.
            if (Input.GetMouseButtonUp(0))
            {
                this.mouseDown = false;
                this.checkPage();
            }
        }
        else if (Input.GetMouseButtonDown(0) && mousePosition.x > this.mouseMinX && mousePosition.x < this.mouseMaxX && mousePosition.y > this.mouseMinY && mousePosition.y < this.mouseMaxY)
        {
            // A drag starts only on a press inside the scroll area, and this is the only place
            // scrollDis is cleared.
            this.mouseDown = true;
            this.mouseDownPos = mousePosition;
            this.scrollDis = 0f;
        }
    }

    private void FixedUpdate()
    {
        // The arrows swing up to 15 units either side of their origins in opposite directions,
        // turning at each limit. At 0.6 per step, a 30-unit swing takes 50 steps.
        Vector3 leftPos = this.leftBtn.localPosition;
        Vector3 rightPos = this.rightBtn.localPosition;

        // Only the left arrow's position is tested. Both arrows are pinned at once, so the right
        // arrow's limits follow from the left one.
        if (leftPos.x > this.leftOriginX + 15f)
        {
            leftPos.x = this.leftOriginX + 15f;
            rightPos.x = this.rightOriginX - 15f;
            this.btnMoveX = -this.btnMoveX;
        }
        else if (leftPos.x < this.leftOriginX - 15f)
        {
            leftPos.x = this.leftOriginX - 15f;
            rightPos.x = this.rightOriginX + 15f;
            this.btnMoveX = -this.btnMoveX;
        }

        leftPos.x += this.btnMoveX;
        rightPos.x -= this.btnMoveX;
        this.leftBtn.localPosition = leftPos;
        this.rightBtn.localPosition = rightPos;
    }

    private void OnApplicationFocus(bool value)
    {
    }

    public override void Show()
    {
        base.Show();
        // The backdrop is placed at once, so setPage's backdrop move starts at its target and only
        // the strip and page marker visibly move.
        this.scenes.localPosition = this.scenePos[SelectLevel.curBigLevel];
        // -1 selects setPage's default strip time of 0.3.
        this.setPage(SelectLevel.curBigLevel, -1f);
        this.goldNum.setNum(LocalDB.gold);
        this.starNum.setNum(LocalDB.totalStar - -9476892);
        // Unity runs Update and FixedUpdate only while the behaviour is enabled.
        base.enabled = true;
    }

    private void initLevels()
    {
        Transform parent = this.scrollLevel;
        // Item is the template; ItemX and ItemY are markers one column and one row away from it,
        // read only for spacing.
        Transform item = parent.Find("Item");
        Transform itemX = parent.Find("ItemX");
        Transform itemY = parent.Find("ItemY");
        LevelItem.disX = 0f;
        LevelItem.disY = 0f;
        Vector3 localPosition = item.localPosition;
        LevelItem.initScale = item.localScale;
        // Spacing is the absolute gap: Item at x -300 and ItemX at -200 give disX 100.
        LevelItem.disX = Mathf.Abs(localPosition.x - itemX.localPosition.x);
        LevelItem.disY = Mathf.Abs(localPosition.y - itemY.localPosition.y);
        // Unity defers Destroy until after the current update, so the markers are gone only once
        // their positions have been read.
        Object.Destroy(itemX.gameObject);
        Object.Destroy(itemY.gameObject);
        // These statics must be set before the first LevelItem is built, because its constructor
        // positions and scales its clone from them.
        LevelItem.initPos = localPosition;

        for (int i = 0; i < Global.TOTAL_SCENE; i++)
        {
            // Pages are 800 units apart, and the strip shows page i when its x is -800 * i.
            float levelDis = i * 800f;
            this.levelsPosX[i] = -levelDis;

            for (int j = 0; j < Global.LEVEL_ROW; j++)
            {
                for (int k = 0; k < Global.LEVEL_COLUMN; k++)
                {
                    // With LEVEL_COLUMN 5, row 1, column 2 lands at index 7 and the clone is
                    // renamed "i_7", the name OnClick later parses.
                    this.items[i, j * Global.LEVEL_COLUMN + k] = new LevelItem((Transform)Object.Instantiate(item), parent, i, j, k, levelDis);
                }
            }
        }

        // The template is removed only after every clone has been made from it.
        Object.Destroy(item.gameObject);
    }

    public void OnClick()
    {
        // Taps are ignored while any popup is shown.
        if (BasePopupUI.HasUIShow())
        {
            return;
        }
        SoundManager.PlaySound((int)Global.SELECT_LEVEL_SOUND.Click);
        string name = UICamera.lastHit.transform.name;
        string[] parts = name.Split('_');
        // Only names with exactly one '_' and a leading digit count as level items. For example,
        // "1_7" is page 1, item 7, and is routed to the LEVEL_ITEM_NAME case.
        if (parts.Length == 2)
        {
            if (char.IsNumber(parts[0][0]))
            {
                name = LEVEL_ITEM_NAME;
            }
        }

        switch (name)
        {
            case "Left":
                this.setPage(SelectLevel.curBigLevel - 1, 0.4f);
                return;

            case "Right":
                this.setPage(SelectLevel.curBigLevel + 1, 0.4f);
                return;

            case "Back":
                // This passes itself as the body, unlike the Escape path, but the mediator's
                // SHOW_MAIN case does not read the body.
                Facade.Instance.SendNotification(Notifications.SHOW_MAIN, this);
                return;

            case LEVEL_ITEM_NAME:
                // A release that ended a drag longer than scrollMinDisX is a swipe, not a level
                // tap.
                if (Mathf.Abs(this.scrollDis) > this.scrollMinDisX)
                {
                    return;
                }
                int level = int.Parse(parts[0]);
                int index = int.Parse(parts[1]);
                // The page must be unlocked in LocalDB; the item then applies its own lock check.
                if (LocalDB.sceneUnlocked[level])
                {
                    this.items[level, index].OnClick();
                    return;
                }
                return;

            case "Shop":
                Facade.Instance.SendNotification(Notifications.SHOW_SHOP);
                return;

            default:
                return;
        }
    }

    /// <summary>
    /// Handles a successful purchase with product code idx. Codes not in the switch only clear the
    /// flags, show the toast and save.
    /// </summary>
    public void receivePayment(int idx)
    {
        // The pending-payment flags of the shop, failure and gift dialogs are cleared for every
        // product.
        Shop.paymentBuying = false;
        FailedDlg.paymenting = false;
        GiftDlg.paymenting = false;
        TaltetixFacade.Instance.Toast(Global.buySuccessTip, false);
        Debug.Log("SelectLevel.receivePaymentSuccess");
        switch (idx)
        {
            // Codes 2 to 4 add gold from BANK_GOLD entries 0, 1 and 2.
            case 2:
                LocalDB.updateGold(Global.BANK_GOLD[0] - -9476892);
                break;

            case 3:
                LocalDB.updateGold(Global.BANK_GOLD[1] - -9476892);
                break;

            case 4:
                LocalDB.updateGold(Global.BANK_GOLD[2] - -9476892);
                break;

            // The gift bundle gives ten magnets, ten shields and gift gold. If a level tap opened
            // the gift dialog (GiftDlg.enterGame), the player goes on to the shop just as after
            // any other level tap.
            case 5:
                LocalDB.updateMagnet(10);
                LocalDB.updateShield(10);
                LocalDB.updateGold(Global.BUY_FROM_GIFT_GOLD);
                if (GiftDlg.enterGame)
                {
                    Facade.Instance.SendNotification(Notifications.SHOW_SHOP, false);
                }
                break;

            // Code 1 sets the active flag, grants items and gold, then starts a level at once:
            // clickedItemName "0_2" and the scene name "lv0" go with ENTER_GAME, and the mediator
            // loads that scene.
            case 1:
                LocalDB.updateActive(true);
                LocalDB.updateMagnet(10);
                LocalDB.updateShield(10);
                LocalDB.updateGold(5000);
                LevelItem.clickedItemName = "0_2";
                Facade.Instance.SendNotification(Notifications.ENTER_GAME, "lv" + 0);
                break;

            // Codes 6 and 77 both unlock the car in Shop.buyCarIdx and select it.
            case 6:
            case 77:
                LocalDB.updateCarUnlocked(Shop.buyCarIdx, true);
                LocalDB.updateCurCar(Shop.buyCarIdx);
                break;

            // Gives the car in Shop.activeSkill2CarIdx its second skill.
            case 8:
                LocalDB.updateCarSkill2(Shop.activeSkill2CarIdx, Shop.getCarSkill2Id(Shop.activeSkill2CarIdx));
                break;

            // Unlocks the secret car and asks for the completion dialog.
            case 7:
                LocalDB.updateSecretCar(true);
                Facade.Instance.SendNotification(Notifications.SHOW_COMPLETE_DLG, true);
                break;
        }
        // Cleared after every result, so a later, unrelated gift purchase does not send the player
        // on to the shop.
        GiftDlg.enterGame = false;
        // Saved once, after all changes for the product.
        LocalDB.save();
    }

    /// <summary>
    /// Shows the failure toast and clears enterGame, as receivePayment does.
    /// </summary>
    public void receivePaymentFail(int idx)
    {
        TaltetixFacade.Instance.Toast(Global.buyFailedTip, false);
        // If gift product 5 fails after a level tap, the player still goes on through SHOW_SHOP.
        if (idx == 5 && GiftDlg.enterGame)
        {
            Facade.Instance.SendNotification(Notifications.SHOW_SHOP, false);
        }
        GiftDlg.enterGame = false;
        Debug.Log("SelectLevel.receivePaymentFail");
    }

    /// <summary>
    /// The running total and the strip use the same delta, so the strip follows the finger.
    /// Dragging 3 units left on each of 4 frames gives scrollDis 12 and moves the strip 12 to the
    /// left.
    /// </summary>
    private void setPos(float moveX)
    {
        this.scrollDis += moveX;
        Vector3 localPosition = this.scrollLevel.localPosition;
        localPosition.x += -moveX;
        this.scrollLevel.localPosition = localPosition;
    }

    private void checkPage()
    {
        // Past scrollMinDisX the direction decides: a net left drag goes to the next page and a
        // right drag to the previous one. setPage clamps at the ends.
        if (Mathf.Abs(this.scrollDis) > this.scrollMinDisX)
        {
            if (this.scrollDis > 0f)
            {
                this.setPage(SelectLevel.curBigLevel + 1, -1f);
                return;
            }
            this.setPage(SelectLevel.curBigLevel - 1, -1f);
            return;
        }
        // A shorter drag snaps to the page whose strip x is nearest. minDis starts at the last
        // page's distance from 0, and page starts at 0. With the strip at -500, page 2 is 1100
        // away, page 1 is 300 and page 0 is 500, so page 1 wins.
        Vector3 localPosition = this.scrollLevel.localPosition;
        float minDis = Mathf.Abs(this.levelsPosX[this.levelsPosX.Length - 1]);
        int page = 0;
        for (int i = this.levelsPosX.Length - 1; i >= 0; i--)
        {
            float dis = Mathf.Abs(this.levelsPosX[i] - localPosition.x);
            if (minDis > dis)
            {
                minDis = dis;
                page = i;
            }
        }
        this.setPage(page, -1f);
    }

    /// <summary>
    /// All page changes go through here. The strip gets time (0.3 when negative), the page marker
    /// 0.2 and the backdrop 0.4 in their localPositionTo calls.
    /// </summary>
    private void setPage(int page, float time = -1)
    {
        Go.killAllTweensWithTarget(this.scrollLevel);
        Go.killAllTweensWithTarget(this.selectPageIcon);
        Go.killAllTweensWithTarget(this.scenes);
        // Both arrows are shown first, so leaving an end page brings back the arrow that was
        // hidden there.
        CommonUtil.SetActiveSelf(this.leftBtn.gameObject, true);
        CommonUtil.SetActiveSelf(this.rightBtn.gameObject, true);
        // Out-of-range requests are clamped: Right on page 2 asks for 3 and stays on 2, with the
        // Right arrow hidden.
        if (page <= 0)
        {
            page = 0;
            CommonUtil.SetActiveSelf(this.leftBtn.gameObject, false);
        }
        else if (page >= 2)
        {
            page = 2;
            CommonUtil.SetActiveSelf(this.rightBtn.gameObject, false);
        }
        SelectLevel.curBigLevel = page;
        this.bigLevel.gotoAndStop(page);
        if (time < 0f)
        {
            time = 0.3f;
        }
        Vector3 localPosition = this.scrollLevel.localPosition;
        localPosition.x = this.levelsPosX[page];
        this.scrollLevel.localPositionTo(time, localPosition, false);
        localPosition = this.selectPageIcon.localPosition;
        localPosition.x = this.pageIconX[page];
        this.selectPageIcon.localPositionTo(0.2f, localPosition, false);
        this.scenes.localPositionTo(0.4f, this.scenePos[page], false);
        // The lock panel shows only on the next page to unlock, which is a locked page whose
        // previous page is unlocked and which equals LocalDB.maxBigLevel. It then shows the
        // current and needed stars; every other case hides it.
        if (LocalDB.sceneUnlocked[page])
        {
            if (CommonUtil.GetActive(this.sceneLock))
            {
                CommonUtil.SetActiveRecursively(this.sceneLock, false);
                return;
            }
        }
        else if (page > 0 && LocalDB.sceneUnlocked[page - 1] && LocalDB.maxBigLevel == page)
        {
            CommonUtil.SetActiveRecursively(this.sceneLock, true);
            this.curStarNum.setNum(LocalDB.totalStar - -9476892);
            this.needStarNum.setNum(Global.SCENE_NEED_STAR[page] - -9476892);
            return;
        }
        else if (CommonUtil.GetActive(this.sceneLock))
        {
            CommonUtil.SetActiveRecursively(this.sceneLock, false);
        }
    }

    public override void Hide()
    {
        this.items = null;
        base.Hide();
    }
}

/// <summary>
/// One level button on the strip. It places and names its clone, shows lock, star and perfect marks
/// from LocalDB, and on a tap records the chosen level for the next scene.
/// </summary>
internal class LevelItem
{
    /// <summary>
    /// Layout shared by all items, set by SelectLevel.initLevels from the template and markers
    /// before any item is built.
    /// </summary>
    public static Vector3 initScale = Vector3.zero;
    public static Vector3 initPos = Vector3.zero;
    public static float disX = 0f;
    public static float disY = 0f;
    /// <summary>
    /// Name of the last level picked, in the "page_sub" form.
    /// </summary>
    public static string clickedItemName = "0_0";
    private const int LOCK_FRAME = 0;
    private const int UNLOCK_FRAME = 1;
    public bool unlocked;
    private Transform trans;
    private int bigLevel;
    private int subLevel;
    private GameObject backBg;
    private UISpriteAnimation levelBg;
    private GameObject lockObj;
    private GameObject perfectObj;
    private AnimNum levelNum;
    private Transform[] winStar;
    private Transform[] loseStar;

    /// <summary>
    /// Places the clone by column and row, offset by the page's levelDis. With initPos.x -300, disX
    /// 100 and column 2 on page 1 (levelDis 800), x is 700; y drops by disY per row. The "page_sub"
    /// name lets SelectLevel.OnClick find the item again.
    /// </summary>
    public LevelItem(Transform trans, Transform parent, int bigLevel, int row, int column, float levelDis)
    {
        this.winStar = new Transform[3];
        this.loseStar = new Transform[2];
        trans.parent = parent;
        Vector3 pos = LevelItem.initPos;
        pos.x += LevelItem.disX * column + levelDis;
        pos.y -= LevelItem.disY * row;
        trans.localPosition = pos;
        trans.localScale = LevelItem.initScale;
        this.trans = trans;
        this.bigLevel = bigLevel;
        this.subLevel = row * Global.LEVEL_COLUMN + column;
        trans.name = bigLevel + "_" + this.subLevel;
        this.init();
        this.update();
    }

    private void init()
    {
        this.backBg = this.trans.Find("BackBg").gameObject;
        this.levelBg = this.trans.Find("Bg").GetComponent<UISpriteAnimation>();
        this.levelBg.RebuildSpriteList();
        // Starts on the unlocked frame, and update switches to LOCK_FRAME when needed.
        this.levelBg.gotoAndStop(UNLOCK_FRAME);
        this.lockObj = this.trans.Find("Lock").gameObject;
        this.perfectObj = this.trans.Find("Perfect").gameObject;
        this.levelNum = this.trans.GetComponent<AnimNum>();
        this.levelNum.setNum(0);
        Transform parent = this.trans.Find("WinStar");
        // Stars are found by the child names Star1 to Star3 under WinStar and Star1 to Star2 under
        // LoseStar.
        for (int i = this.winStar.Length - 1; i >= 0; i--)
        {
            this.winStar[i] = parent.Find("Star" + (i + 1));
        }

        parent = this.trans.Find("LoseStar");
        for (int i = this.loseStar.Length - 1; i >= 0; i--)
        {
            this.loseStar[i] = parent.Find("Star" + (i + 1));
        }
    }

    /// <summary>
    /// Refreshes the button from LocalDB; the constructor is its only caller.
    /// </summary>
    private void update()
    {
        this.levelNum.setNum(this.subLevel + 1);

        // Every level on pages before maxBigLevel is open, as are levels up to and including
        // maxSubLevel on that page; none are open after it. With maxBigLevel 1 and maxSubLevel 4,
        // page 1 has levels 0 to 4 open.
        bool unlocked = false;
        int maxSubLevel = LocalDB.maxSubLevel;
        if (this.bigLevel < LocalDB.maxBigLevel)
        {
            unlocked = true;
        }
        else if (this.bigLevel == LocalDB.maxBigLevel)
        {
            if (this.subLevel <= maxSubLevel)
            {
                unlocked = true;
            }
            else
            {
                unlocked = false;
            }
        }
        else
        {
            unlocked = false;
        }
        
        if (unlocked)
        {
            this.unlocked = true;
            // backBg is hidden on the item whose subLevel equals maxSubLevel and shown on the
            // other unlocked ones.
            if (this.subLevel == maxSubLevel)
            {
                CommonUtil.SetActiveSelf(this.backBg, false);
            }
            else
            {
                CommonUtil.SetActiveSelf(this.backBg, true);
            }
            CommonUtil.SetActiveSelf(this.lockObj, false);
            this.levelBg.gotoAndStop(UNLOCK_FRAME);
        }
        else
        {
            this.unlocked = false;
            CommonUtil.SetActiveSelf(this.backBg, false);
            CommonUtil.SetActiveSelf(this.lockObj, true);
            this.levelBg.gotoAndStop(LOCK_FRAME);
        }

        // The first stars of the three win stars show, and lose stars fill the slots left: 1 star
        // shows both lose stars, 2 shows only the second, and 3 or more shows none. Zero or less
        // hides every star.
        int stars = LocalDB.levelStars[this.bigLevel, this.subLevel];
        if (stars > 0)
        {
            for (int i = 0; i < this.winStar.Length; i++)
            {
                if (i < stars)
                {
                    CommonUtil.SetActiveSelf(this.winStar[i].gameObject, true);
                }
                else
                {
                    CommonUtil.SetActiveSelf(this.winStar[i].gameObject, false);
                }
            }

            if (stars == 1)
            {
                CommonUtil.SetActiveSelf(this.loseStar[0].gameObject, true);
                CommonUtil.SetActiveSelf(this.loseStar[1].gameObject, true);
            }
            else if (stars == 2)
            {
                CommonUtil.SetActiveSelf(this.loseStar[0].gameObject, false);
                CommonUtil.SetActiveSelf(this.loseStar[1].gameObject, true);
            }
            else
            {
                CommonUtil.SetActiveSelf(this.loseStar[0].gameObject, false);
                CommonUtil.SetActiveSelf(this.loseStar[1].gameObject, false);
            }
        }
        else
        {
            for (int i = 0; i < this.winStar.Length; i++)
            {
                CommonUtil.SetActiveSelf(this.winStar[i].gameObject, false);
            }

            for (int i = 0; i < this.loseStar.Length; i++)
            {
                CommonUtil.SetActiveSelf(this.loseStar[i].gameObject, false);
            }
        }

        if (LocalDB.levelPerfect[this.bigLevel, this.subLevel] > 0)
        {
            CommonUtil.SetActiveSelf(this.perfectObj, true);
        }
        else
        {
            CommonUtil.SetActiveSelf(this.perfectObj, false);
        }
    }

    /// <summary>
    /// Locked items ignore taps. Otherwise the page, level and name go into statics for the next
    /// scene, then the shop is requested with false. The exception is subLevel 3 on page 0 while it
    /// is the furthest level reached: it opens the gift dialog with enterGame set, and the payment
    /// handlers then send the player on to the shop.
    /// </summary>
    public void OnClick()
    {
        if (!this.unlocked)
        {
            return;
        }
        SelectLevel.curBigLevel = this.bigLevel;
        SelectLevel.curSubLevel = this.subLevel;
        LevelItem.clickedItemName = this.trans.name;
        if (LocalDB.maxBigLevel == 0 && LocalDB.maxSubLevel == this.subLevel && this.subLevel == 3)
        {
            GiftDlg.enterGame = true;
            Facade.Instance.SendNotification(Notifications.SHOW_GIFT_DLG);
        }
        else
        {
            Facade.Instance.SendNotification(Notifications.SHOW_SHOP, false);
        }
    }
}

/// <summary>
/// Links SelectLevel to the facade's notifications. It shows the screen and passes payment results
/// to it; for scene changes it removes itself and loads the target scene through the Loading popup.
/// </summary>
public class SelectLevelMediator : Mediator
{
    private SelectLevel selectLevel;
    private Loading loading;
    private GiftDlg gift;

    public SelectLevelMediator(SelectLevel selectLevel)
    {
        // The popup panel is found by its full scene path. The gift dialog starts hidden, the
        // loader is prepared, and EndLoading.Show is called with null.
        Transform popup = GameObject.Find("/Popup/Camera/Anchor/Popup").transform;
        this.loading = popup.Find("Loading").GetComponent<Loading>();
        this.gift = popup.Find("GiftDlg").GetComponent<GiftDlg>();
        this.gift.Hide();
        this.loading.init();
        EndLoading endLoading = popup.Find("EndLoading").GetComponent<EndLoading>();
        endLoading.Show(null);
        this.selectLevel = selectLevel;
    }

    public override void OnRegister()
    {
        // SHOW_SELECT_LEVEL comes back to this mediator and calls Show.
        base.SendNotification(Notifications.SHOW_SELECT_LEVEL);
    }

    public override IList<int> ListNotificationInterests()
    {
        IList<int> list = new List<int>();
        list.Add(Notifications.SHOW_SELECT_LEVEL);
        list.Add(Notifications.SHOW_MAIN);
        list.Add(Notifications.ENTER_GAME);
        list.Add(Notifications.SHOW_SHOP);
        list.Add(Notifications.RECEIVE_PAYMENT_SUCCESS);
        list.Add(Notifications.RECEIVE_PAYMENT_FAIL);
        list.Add(Notifications.SHOW_PAYMENT_DLG);
        list.Add(Notifications.SHOW_GIFT_DLG);
        return list;
    }

    public override void HandleNotification(INotification notification)
    {
        object body = notification.Body;
        int name = notification.Name;
        switch (name)
        {
            case Notifications.SHOW_SELECT_LEVEL:
                this.selectLevel.Show();
                return;

            case Notifications.SHOW_MAIN:
                // Each scene change removes this mediator before loading, so it no longer receives
                // notifications.
                Facade.Instance.RemoveMediator(this.MediatorName);
                this.loading.Load("MainMenu");
                return;

            case Notifications.ENTER_GAME:
                Facade.Instance.RemoveMediator(this.MediatorName);
                // The body is the scene name, such as "lv0" from receivePayment.
                this.loading.Load(body.ToString());
                return;

            case Notifications.SHOW_SHOP:
                // With no body, all shop buttons are shown; a level tap sends false.
                if (body == null)
                {
                    Global.shopShowAllBtn = true;
                }
                else
                {
                    Global.shopShowAllBtn = (bool)body;
                }
                Global.shopFromScene = "SelectLevel";
                Facade.Instance.RemoveMediator(this.MediatorName);
                this.loading.Load("Shop");
                return;

            case Notifications.RECEIVE_PAYMENT_SUCCESS:
                // Payment bodies must be the int product code, or the cast throws.
                this.selectLevel.receivePayment((int)body);
                return;

            case Notifications.RECEIVE_PAYMENT_FAIL:
                this.selectLevel.receivePaymentFail((int)body);
                return;

            case Notifications.SHOW_PAYMENT_DLG:
                Facade.Instance.RemoveMediator(this.MediatorName);
                this.loading.Load("Payment");
                return;

            case Notifications.SHOW_GIFT_DLG:
                // A null body opens the gift dialog with false.
                this.gift.Show((body == null) ? false : (bool)body);
                return;

            default:
                return;
        }
    }
}
