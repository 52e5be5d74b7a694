/*
 * Runs the level-complete popup. Show pauses the game, finds the child widgets on its first call,
 * and computes the distance, life and sugar scores and their total. It then records the high
 * score, stars, gold, perfect flag and next-level unlock in LocalDB and saves. When realShow is
 * true, a bounce-in tween ends by enabling the component and setting canRollNum, so FixedUpdate
 * counts the labels up. When the total arrives, showStar chains the star animations into jumpStar,
 * whose last tween sends SHOW_SLOT. OnClick turns the Menu, Restart and Next buttons into
 * notifications, and Hide resumes the game and switches the effect off.
 */
using NorvaDex.Utils;
using NorvaDex.Interfaces;
using NorvaDex.Patterns;
using UnityEngine;

public class CompleteDlg : BasePopupUI
{
    public GameObject CompleteEffect;

    private UILabel distanceLabel;
    private UILabel lifeLabel;
    private UILabel sugarLabel;
    private UILabel totalLabel;
    private UILabel highLabel;
    private UILabel remainLifeLabel;
    private UILabel totalSugarLabel;
    private UILabel goldNumLabel;

    private GameObject perfectObj;
    private GameObject newObj;

    private Transform star1;
    private Transform star2;
    private Transform star3;

    /// <summary>
    /// Level the Next button leads to, worked out in Show by stepping one sub level past the
    /// current one with wrap and clamp.
    /// </summary>
    private int nextBigLevel;
    private int nextSubLevel;

    private UISpriteAnimation bigLevel;
    private AnimNum subLevel;

    /// <summary>
    /// Final values of the three score parts and their sum, set in Show; FixedUpdate counts the
    /// labels up to these.
    /// </summary>
    private int distance;
    private int sugar;
    private int life;
    private int total;

    /// <summary>
    /// Amount each score label grows per FixedUpdate step, derived in Show from the final value
    /// times Time.fixedDeltaTime.
    /// </summary>
    private float disDis;
    private float sugarDis;
    private float lifeDis;
    private float totalDis;

    /// <summary>
    /// Value each score label shows at the moment; all four are reset to 0 in Show before counting
    /// starts.
    /// </summary>
    private int disEnd;
    private int sugarEnd;
    private int lifeEnd;
    private int totalEnd;

    /// <summary>
    /// Star rating of 1 to 3 from the score ratio in Show, later passed to showStar.
    /// </summary>
    private int starCount;

    private bool showPerfect;
    private bool showNew;

    /// <summary>
    /// Original label and button scales, captured once in Show's lookup block before any
    /// enlargement, so tweens can return to them.
    /// </summary>
    private Vector3 distanceScoreScale = Vector3.zero;
    private Vector3 lifeScoreScale = Vector3.zero;
    private Vector3 sugarScoreScale = Vector3.zero;
    private Vector3 totalScaleScale = Vector3.zero;
    private Vector3 menuScale = Vector3.zero;
    private Vector3 restartScale = Vector3.zero;
    private Vector3 nextScale = Vector3.zero;

    /// <summary>
    /// Shared target for the star copies in jumpStar: star2's local position with y forced to -30.
    /// </summary>
    private Vector3 starJumpPos = Vector3.zero;

    private Camera effectCamera;

    private Transform menuBtn;
    private Transform restartBtn;
    private Transform nextBtn;

    private UISpriteAnimation tip;
    private UISprite tipSprite;
    /// <summary>
    /// Direction of the tip's fade in FixedUpdate: true while alpha rises, false while it falls.
    /// </summary>
    private bool tipShow;

    /// <summary>
    /// Gate for the counting in FixedUpdate. It is set only by the bounce-in tween's completion and
    /// cleared once the total reaches its final value.
    /// </summary>
    private bool canRollNum;

    /// <summary>
    /// Works on fixed steps, so counting speed is tied to Time.fixedDeltaTime rather than frame
    /// rate. It reads tipSprite without a null check, so Show's lookup must have run before the
    /// component is enabled.
    /// </summary>
    private void FixedUpdate()
    {
        if (canRollNum)
        {
            // All parts keep stepping while the total is below its final value. A part that has
            // reached its own value just shows that exact value. For example, with distance 1000
            // and a fixedDeltaTime of 0.02, disDis is 20 and distance gets there in 50 steps,
            // while the total takes about 100.
            if (total > totalEnd)
            {
                if (distance > disEnd)
                {
                    disEnd = (int)(disEnd + disDis);
                    distanceLabel.text = disEnd.ToString();
                }
                else
                {
                    distanceLabel.text = distance.ToString();
                }
                if (sugar > sugarEnd)
                {
                    sugarEnd = (int)(sugarEnd + sugarDis);
                    sugarLabel.text = sugarEnd.ToString();
                }
                else
                {
                    sugarLabel.text = sugar.ToString();
                }
                if (life > lifeEnd)
                {
                    lifeEnd = (int)(lifeEnd + lifeDis);
                    lifeLabel.text = lifeEnd.ToString();
                }
                else
                {
                    lifeLabel.text = life.ToString();
                }
                // totalDis is half the per-step share of the others, so the total keeps counting
                // about twice as long and finishes last; the other parts are clamped to their
                // exact values once they pass their end. Rounding up keeps a total under one
                // per step counting too.
                totalEnd = Mathf.CeilToInt(totalEnd + totalDis);
                totalLabel.text = totalEnd.ToString();
            }
            else
            {
                // Counting is done: stop it, start the star sequence, write exact values over any
                // rounding left from stepping, and shrink the labels from their 1.3x size back to
                // the stored scales.
                canRollNum = false;
                showStar(starCount, showNew);

                distanceLabel.text = distance.ToString();
                sugarLabel.text = sugar.ToString();
                lifeLabel.text = life.ToString();
                totalLabel.text = total.ToString();

                distanceLabel.transform.scaleTo(0.2f, distanceScoreScale);
                sugarLabel.transform.scaleTo(0.2f, sugarScoreScale);
                lifeLabel.transform.scaleTo(0.2f, lifeScoreScale);
                totalLabel.transform.scaleTo(0.2f, totalScaleScale);
            }
        }

        // Makes the tip pulse. Alpha climbs by fixedDeltaTime until it passes 1.5, then drops
        // until it goes below 0, and repeats. This runs on every fixed step whether or not the
        // numbers are counting.
        if (tipShow)
        {
            tipSprite.alpha += Time.fixedDeltaTime;
            if (tipSprite.alpha > 1.5f)
            {
                tipShow = false;
            }
        }
        else
        {
            tipSprite.alpha -= Time.fixedDeltaTime;
            if (tipSprite.alpha < 0f)
            {
                tipShow = true;
            }
        }
    }

    public void Show(bool realShow)
    {
        // Returns if the popup is already active, so a second call cannot record gold, stars or
        // scores twice for one finish.
        if (CommonUtil.GetActive(gameObject))
        {
            return;
        }
        if (Game.instance != null)
        {
            Game.instance.pause(true);
        }
        GameUI.instance.endProgress(true);
        // The effect camera is the parent of CompleteEffect; its depth is raised so the effect
        // draws at the UI effect layer.
        if (effectCamera == null)
        {
            effectCamera = CompleteEffect.transform.parent.GetComponent<Camera>();
        }
        SoundManager.PlaySound((int)Global.GAME_SOUND.GameComplete);
        effectCamera.depth = Global.UI_EFFECT_CAMERA_DEPATH;

        var trans = transform;

        // Lookup runs once, keyed on distanceLabel. Everything inside, including the stored
        // scales, the one-time 1.2x tip enlargement and activating CompleteEffect, happens only on
        // the first call.
        if (distanceLabel == null)
        {
            var nums = trans.Find("Nums");

            distanceLabel = nums.Find("DistanceScore").GetComponent<UILabel>();
            lifeLabel = nums.Find("LifeScore").GetComponent<UILabel>();
            remainLifeLabel = nums.Find("LifeNum").GetComponent<UILabel>();
            sugarLabel = nums.Find("SugarScore").GetComponent<UILabel>();
            totalSugarLabel = nums.Find("SugarNum").GetComponent<UILabel>();
            goldNumLabel = nums.Find("Gold").GetComponent<UILabel>();
            totalLabel = nums.Find("TotalScore").GetComponent<UILabel>();

            highLabel = nums.Find("HighScore").GetComponent<UILabel>();

            // Scales are read here, before the 1.3x enlargement further down, so they hold the
            // resting size the counting end returns to.
            distanceScoreScale = distanceLabel.transform.localScale;
            lifeScoreScale = lifeLabel.transform.localScale;
            sugarScoreScale = sugarLabel.transform.localScale;
            totalScaleScale = totalLabel.transform.localScale;

            perfectObj = trans.Find("Perfect").gameObject;
            newObj = trans.Find("New").gameObject;

            var stars = trans.Find("Stars");
            star1 = stars.Find("Star1");
            star2 = stars.Find("Star2");
            star3 = stars.Find("Star3");

            bigLevel = trans.Find("BigLevel").GetComponent<UISpriteAnimation>();
            bigLevel.RebuildSpriteList();
            bigLevel.gotoAndStop(0);
            subLevel = trans.Find("SubLevel").GetComponent<AnimNum>();

            menuBtn = trans.Find("Menu");
            menuScale = menuBtn.localScale;

            restartBtn = trans.Find("Restart");
            restartScale = restartBtn.localScale;

            nextBtn = trans.Find("Next");
            nextScale = nextBtn.localScale;

            starJumpPos = star2.localPosition;
            starJumpPos.y = -30f;

            tip = trans.Find("Tip").GetComponent<UISpriteAnimation>();
            tip.RebuildSpriteList();
            // Picks a random tip frame, but only on the first Show; later shows keep that frame.
            tip.gotoAndStop(Random.Range(0, tip.frames));
            tip.transform.localScale *= 1.2f;
            tipSprite = tip.transform.GetComponent<UISprite>();

            CommonUtil.SetActiveSelf(CompleteEffect, true);
        }

        // With realShow false, the base popup is not shown. The results below are still computed
        // and saved, and the component ends up disabled.
        if (realShow)
        {
            base.Show();
        }

        // Stars, badges and buttons start hidden each time; showStar and showBtns reveal them
        // later.
        CommonUtil.SetActiveSelf(star1.gameObject, false);
        CommonUtil.SetActiveSelf(star2.gameObject, false);
        CommonUtil.SetActiveSelf(star3.gameObject, false);
        CommonUtil.SetActiveSelf(perfectObj, false);
        CommonUtil.SetActiveSelf(newObj, false);
        CommonUtil.SetActiveSelf(menuBtn.gameObject, false);
        CommonUtil.SetActiveSelf(restartBtn.gameObject, false);
        CommonUtil.SetActiveSelf(nextBtn.gameObject, false);

        bigLevel.gotoAndStop(SelectLevel.curBigLevel);
        // Sub levels are stored from 0 and displayed from 1.
        subLevel.setNum(SelectLevel.curSubLevel + 1);

        distance = GameUI.score;
        life = GameUI.life * GameUI.everyLifeScore;
        // Collecting every sugar gives a flat 30000; otherwise each sugar is worth 500. For
        // example, 20 of 60 gives 10000.
        if (GameUI.curSugar >= GameUI.totalSugar)
        {
            sugar = 30000;
        }
        else
        {
            sugar = GameUI.curSugar * 500;
        }
        total = distance + life + sugar;

        // Each part's step is its value times fixedDeltaTime, so each part finishes after
        // 1/fixedDeltaTime steps. The total's step is half that, so it needs about twice as many
        // steps.
        disDis = distance * Time.fixedDeltaTime;
        lifeDis = life * Time.fixedDeltaTime;
        sugarDis = sugar * Time.fixedDeltaTime;
        totalDis = total * Time.fixedDeltaTime * 0.5f;

        disEnd = lifeEnd = sugarEnd = totalEnd = 0;
        distanceLabel.text = "0";
        lifeLabel.text = "0";
        sugarLabel.text = "0";
        totalLabel.text = "0";

        remainLifeLabel.text = GameUI.life + "/" + GameUI.curCarTotalLife;
        totalSugarLabel.text = GameUI.curSugar + "/" + GameUI.totalSugar;

        // Labels start at 1.3x and are tweened back to normal when counting ends.
        distanceLabel.transform.localScale = distanceScoreScale * 1.3f;
        lifeLabel.transform.localScale = lifeScoreScale * 1.3f;
        sugarLabel.transform.localScale = sugarScoreScale * 1.3f;
        totalLabel.transform.localScale = totalScaleScale * 1.3f;

        canRollNum = false;
        showPerfect = false;
        showNew = false;

        if (GameUI.curSugar >= GameUI.totalSugar)
        {
            showPerfect = true;
        }

        var bLevelTemp = SelectLevel.curBigLevel;
        var sLevelTemp = SelectLevel.curSubLevel;

        // Big level 2, sub 14 is the last pair the next-level step allows, so this alert shows on
        // finishing that level.
        if (bLevelTemp == 2 && sLevelTemp == 14)
        {
            TaltetixFacade.Instance.ShowAlertDialog(Global.clearanceTitle, Global.clearanceTitle+Global.clearanceContent,
                Global.aboutBtn, string.Empty, string.Empty, true);
        }

        var levelList = LocalDB.levelScore;
        var lastTotal = levelList[bLevelTemp, sLevelTemp];
        // Only a strictly higher total replaces the stored best and lights the New badge. The
        // high-score label shows whichever is larger.
        if (total > lastTotal)
        {
            showNew = true;
            lastTotal = total;

            LocalDB.updateScore(bLevelTemp, sLevelTemp, lastTotal);
        }

        highLabel.text = lastTotal.ToString();

        var levelTotal = GameUI.levelTotalDis;
        // Rating ratio is total divided by (60000 + 3 × the level's total distance). For example,
        // levelTotalDis 10000 gives a divisor of 90000, so a total of 81000 gives 0.9 and three
        // stars. Mathf.Approximately lets a ratio that falls just short of 0.9 or 0.6 through
        // float error still count.
        var starR = total * 1f / (60000 + levelTotal * 3f);

        var goldNum = 0;
        if (starR > 0.9f || Mathf.Approximately(starR, 0.9f))
        {
            starCount = 3;

            // big × 15 + sub gives one running index across levels. For example, big 1, sub 4 is
            // index 19, so three stars pay 150 + 19 × 20 = 530.
            goldNum = 150 + (bLevelTemp * 15 + sLevelTemp) * 20;
        }
        else if (starR > 0.6f || Mathf.Approximately(starR, 0.6f))
        {
            starCount = 2;

            goldNum = 100 + (bLevelTemp * 15 + sLevelTemp) * 10;
        }
        else
        {
            starCount = 1;

            goldNum = 40 + (bLevelTemp * 15 + sLevelTemp) * 5;
        }

        if (LocalDB.curCarIdx == 1 || PlayerCar.secondSkillId == 1)
        {
            // With car 1 or second skill 1, gold gets a 1.2x bonus, truncated: 530 becomes 636.
            goldNum = (int)(goldNum * 1.2f);
        }
        goldNumLabel.text = goldNum.ToString();
        LocalDB.updateGold(goldNum);

        var starList = LocalDB.levelStars;
        // Stored stars are rewritten when the new count is equal or higher, never lowered. The
        // perfect flag is recorded only inside this branch, and only with all sugar and three
        // stars.
        if (starCount >= starList[bLevelTemp, sLevelTemp])
        {
            LocalDB.updateStar(bLevelTemp, sLevelTemp, starCount);

            if (showPerfect && starCount >= 3)
            {
                LocalDB.updatePerfect(bLevelTemp, sLevelTemp, 1);
            }
        }

        // Next level is one sub level on. Sub 15 rolls over to the next big level at sub 0 (0,14
        // becomes 1,0). Past big level 2, it clamps to 2,14, which is the current level itself;
        // OnClick's Next relies on that.
        sLevelTemp = sLevelTemp + 1;
        if (sLevelTemp >= 15)
        {
            bLevelTemp = bLevelTemp + 1;

            if (bLevelTemp >= 3)
            {
                bLevelTemp = (3 - 1);
                sLevelTemp = (15 - 1);
            }
            else
            {
                sLevelTemp = 0;
            }
        }

        nextBigLevel = bLevelTemp;
        nextSubLevel = sLevelTemp;

        // A new big level unlocks both maxima. Within the current max big level, the sub level is
        // raised only when that scene is unlocked and the new sub level is higher.
        if (bLevelTemp > LocalDB.maxBigLevel)
        {
            LocalDB.updateMaxBigLevel(bLevelTemp);

            LocalDB.updateMaxSubLevel(sLevelTemp);
        }
        else if (bLevelTemp == LocalDB.maxBigLevel && LocalDB.sceneUnlocked[bLevelTemp])
        {
            if (sLevelTemp > LocalDB.maxSubLevel)
            {
                LocalDB.updateMaxSubLevel(sLevelTemp);
            }
        }

        // Single save after all the LocalDB updates above.
        LocalDB.save();

        if (realShow)
        {
            var originScale = trans.localScale;
            trans.localScale = originScale * 0.2f;
            // Popup bounces from 0.2x to its original scale over 0.5s. Only when that finishes do
            // the component get enabled and the counting start, so the numbers never roll behind a
            // growing popup.
            Go.to(trans, 0.5f, new GoTweenConfig().scale(originScale).setEaseType(GoEaseType.BounceOut)).setOnCompleteHandler((t) =>
            {
                enabled = true;
                canRollNum = true;

                CommonUtil.SetActiveRecursively(CompleteEffect, true);
            });
        }
        else
        {
            enabled = false;
        }
    }

    /// <summary>
    /// Parameter showNew hides the field of the same name, but only the field decides the New badge
    /// below. Each star starts at 10x scale with alpha 0.5 and shrinks to its original size in 0.3s
    /// while fading to full in 0.2s. Each star's completion handler starts the next one, and the
    /// last calls jumpStar with the count. The Perfect and New badges tween in at once, without
    /// waiting for the chain.
    /// </summary>
    private void showStar(int star, bool showNew)
    {
        Vector3 originScale = Vector3.one;
        UISprite starSprite = null;
        switch (star)
        {
            case 1:
                SoundManager.PlaySound((int)Global.GAME_SOUND.Star1);
                starSprite = star1.GetComponent<UISprite>();
                starSprite.alpha = 0.5f;
                Go.to(starSprite, 0.2f, new GoTweenConfig().floatProp("alpha", 1));

                originScale = star1.localScale;
                star1.localScale = originScale * 10;
                CommonUtil.SetActiveSelf(star1.gameObject, true);
                star1.scaleTo(0.3f, originScale).setOnCompleteHandler((t) =>
                {
                    jumpStar(1);
                });

                break;
            case 2:
                SoundManager.PlaySound((int)Global.GAME_SOUND.Star1);
                starSprite = star1.GetComponent<UISprite>();
                starSprite.alpha = 0.5f;
                Go.to(starSprite, 0.2f, new GoTweenConfig().floatProp("alpha", 1));

                originScale = star1.localScale;
                star1.localScale = originScale * 10;
                CommonUtil.SetActiveSelf(star1.gameObject, true);
                star1.scaleTo(0.3f, originScale).setOnCompleteHandler((t) =>
                {
                    SoundManager.PlaySound((int)Global.GAME_SOUND.Star2);
                    // The lambdas reuse the captured starSprite and originScale; each step
                    // reassigns them before using them, so earlier values are not carried over.
                    starSprite = star2.GetComponent<UISprite>();
                    starSprite.alpha = 0.5f;
                    Go.to(starSprite, 0.2f, new GoTweenConfig().floatProp("alpha", 1));

                    originScale = star2.localScale;
                    star2.localScale = originScale * 10;
                    CommonUtil.SetActiveSelf(star2.gameObject, true);
                    star2.scaleTo(0.3f, originScale).setOnCompleteHandler((p) =>
                    {
                        jumpStar(2);
                    });
                });

                break;
            case 3:
                SoundManager.PlaySound((int)Global.GAME_SOUND.Star1);
                starSprite = star1.GetComponent<UISprite>();
                starSprite.alpha = 0.5f;
                Go.to(starSprite, 0.2f, new GoTweenConfig().floatProp("alpha", 1));

                originScale = star1.localScale;
                star1.localScale = originScale * 10;
                CommonUtil.SetActiveSelf(star1.gameObject, true);
                star1.scaleTo(0.3f, originScale).setOnCompleteHandler((t) =>
                {
                    SoundManager.PlaySound((int)Global.GAME_SOUND.Star2);
                    starSprite = star2.GetComponent<UISprite>();
                    starSprite.alpha = 0.5f;
                    Go.to(starSprite, 0.2f, new GoTweenConfig().floatProp("alpha", 1));

                    originScale = star2.localScale;
                    star2.localScale = originScale * 10;
                    CommonUtil.SetActiveSelf(star2.gameObject, true);
                    star2.scaleTo(0.3f, originScale).setOnCompleteHandler((g) =>
                    {
                        SoundManager.PlaySound((int)Global.GAME_SOUND.Star3);
                        starSprite = star3.GetComponent<UISprite>();
                        starSprite.alpha = 0.5f;
                        Go.to(starSprite, 0.2f, new GoTweenConfig().floatProp("alpha", 1));

                        originScale = star3.localScale;
                        star3.localScale = originScale * 10;
                        CommonUtil.SetActiveSelf(star3.gameObject, true);
                        star3.scaleTo(0.3f, originScale).setOnCompleteHandler((f) =>
                        {
                            jumpStar(3);
                        });
                    });
                });

                break;
        }

        if (showPerfect)
        {
            originScale = perfectObj.transform.localScale;
            perfectObj.transform.localScale = originScale * 10;
            CommonUtil.SetActiveSelf(perfectObj, true);
            perfectObj.transform.scaleTo(0.3f, originScale);
        }

        if (showNew)
        {
            originScale = newObj.transform.localScale;
            newObj.transform.localScale = originScale * 10;
            CommonUtil.SetActiveSelf(newObj, true);
            newObj.transform.scaleTo(0.3f, originScale);
        }
    }

    private string clickedBtnName;

    /// <summary>
    /// Ignores clicks while the slot dialog is shown. It reads the pressed button's name from
    /// UICamera.lastHit.
    /// </summary>
    public void OnClick()
    {
        if (SlotDlg.isShow)
        {
            return;
        }
        SoundManager.PlaySound((int)Global.GAME_SOUND.Click);
        var btnName = UICamera.lastHit.transform.name;
        clickedBtnName = btnName;
        switch (btnName)
        {
            case "Menu":
                Hide();
                // 进入选关
                Facade.Instance.SendNotification(Notifications.SHOW_SELECT_LEVEL);
                break;
            case "Restart":
                Hide();
                // Restart stores the level as "big_sub" and enters the game with the scene key
                // "lv" plus the big level.
                LevelItem.clickedItemName = SelectLevel.curBigLevel
                                          + "_" + SelectLevel.curSubLevel;
                Facade.Instance.SendNotification(Notifications.ENTER_GAME,
                    "lv" + SelectLevel.curBigLevel);
                break;
            case "Next":
                Hide();
                // Next equals current only when the clamp at the last level kicked in, so Next
                // then goes back to level selection.
                if (SelectLevel.curBigLevel == nextBigLevel
                    && SelectLevel.curSubLevel == nextSubLevel)
                {
                    // 进入选关
                    Facade.Instance.SendNotification(Notifications.SHOW_SELECT_LEVEL);
                }
                else
                {
                    // Current level moves to the next one before the unlock check, so level
                    // selection also opens on the next level when its scene is locked.
                    SelectLevel.curBigLevel = nextBigLevel;
                    SelectLevel.curSubLevel = nextSubLevel;
                    if (LocalDB.sceneUnlocked[nextBigLevel])
                    {
                        LevelItem.clickedItemName = nextBigLevel + "_" + nextSubLevel;
                        Facade.Instance.SendNotification(Notifications.SHOW_SHOP, false);
                    }
                    else
                    {
                        // 进入选关
                        Facade.Instance.SendNotification(Notifications.SHOW_SELECT_LEVEL);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Resumes the game only when the popup was active, this is not the first hide, a game exists
    /// and Game.camComplete is set. The effect is switched off on every call.
    /// </summary>
    public override void Hide()
    {
        if (CommonUtil.GetActive(gameObject))
        {
            if (!firstHide && Game.instance != null && Game.camComplete)
            {
                Game.instance.resume(true);
            }
        }
        base.Hide();
        CommonUtil.SetActiveRecursively(CompleteEffect, false);
    }

    /// <summary>
    /// Buttons appear at scale one and tween to the scales stored on the first Show, so Show must
    /// have run first.
    /// </summary>
    public void showBtns()
    {
        CommonUtil.SetActiveSelf(menuBtn.gameObject, true);
        CommonUtil.SetActiveSelf(restartBtn.gameObject, true);
        CommonUtil.SetActiveSelf(nextBtn.gameObject, true);

        menuBtn.localScale = Vector3.one;
        restartBtn.localScale = Vector3.one;
        nextBtn.localScale = Vector3.one;

        menuBtn.scaleTo(0.3f, menuScale);
        restartBtn.scaleTo(0.3f, restartScale);
        nextBtn.scaleTo(0.3f, nextScale);
    }

    /// <summary>
    /// Copies of the shown stars fly to one point and are destroyed there; star1's copy first grows
    /// to 4/3 times the count of its scale and signals the end, which lets the buttons follow.
    /// </summary>
    void jumpStar(int starCount)
    {
        // All copies take star3's current scale, whatever star they copy.
        var originScale = star3.localScale;

        // Star1 is always copied; star2 and star3 copies exist only for counts 2 and 3.
        var jump1 = (Transform)Instantiate(star1);
        Transform jump2 = null;
        Transform jump3 = null;

        if (starCount == 2)
        {
            jump2 = (Transform)Instantiate(star2);
        }
        else if (starCount == 3)
        {
            jump2 = (Transform)Instantiate(star2);
            jump3 = (Transform)Instantiate(star3);
        }

        if (jump2 != null)
        {
            // Copies are put under the originals' parent so local position and scale mean the same
            // as for the originals.
            jump2.parent = star2.parent;

            jump2.localScale = originScale;
            jump2.localPosition = star2.localPosition;

            jump2.localPositionTo(0.4f, starJumpPos)
                    .setOnCompleteHandler((t) =>
            {
                Destroy(jump2.gameObject);
            });
        }

        if (jump3 != null)
        {
            jump3.parent = star3.parent;

            jump3.localScale = originScale;
            jump3.localPosition = star3.localPosition;

            jump3.localPositionTo(0.4f, starJumpPos)
                    .setOnCompleteHandler((t) =>
            {
                    Destroy(jump3.gameObject);
            });
        }

        jump1.parent = star1.parent;

        jump1.localScale = originScale;
        jump1.localPosition = star1.localPosition;

        jump1.localPositionTo(0.4f, starJumpPos)
                .setOnCompleteHandler((s) =>
        {
                // Final size is star1's scale × 4/3 × starCount, so three stars end at 4x. Only
                // this copy sends SHOW_SLOT, after it is destroyed.
                jump1.scaleTo(0.5f, star1.localScale * 4 / 3 * starCount).setOnCompleteHandler((t) =>
                {
                    Destroy(jump1.gameObject);

                    Facade.Instance.SendNotification(Notifications.SHOW_SLOT, true);
                });
        });
    }
}
