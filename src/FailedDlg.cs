/*
 * Runs the level-failed popup. Show pauses the game, finds the level widgets once, shows the
 * current level and bounces in. OnClick routes Menu and Restart like the complete dialog, and
 * CheckOut starts a billing request.
 */
using NorvaDex.Utils;
using NorvaDex.Patterns;
using NorvaDex.Interfaces;
using UnityEngine;

public class FailedDlg : BasePopupUI
{
    private UISpriteAnimation bigLevel;
    private AnimNum subLevel;

    /// <summary>
    /// Static flag that blocks repeat billing requests while one is open; Hide clears it.
    /// </summary>
    public static bool paymenting = false;

    public override void Show()
    {
        // Returns if the popup is already showing, so the sound and pause are not repeated.
        if (CommonUtil.GetActive(gameObject))
        {
            return;
        }
        if (Game.instance != null)
        {
            Game.instance.pause(false);
        }
        GameUI.instance.endProgress(true);
        SoundManager.PlaySound((int)Global.GAME_SOUND.GameFailed);

        Transform trans = transform;

        if (bigLevel == null)
        {
            bigLevel = trans.Find("BigLevel").GetComponent<UISpriteAnimation>();
            bigLevel.RebuildSpriteList();
            bigLevel.gotoAndStop(0);
            subLevel = trans.Find("SubLevel").GetComponent<AnimNum>();
        }

        bigLevel.gotoAndStop(SelectLevel.curBigLevel);
        subLevel.setNum(SelectLevel.curSubLevel + 1);

        base.Show();

        var originScale = trans.localScale;
        // Popup starts at 0.3x and bounces back to its original scale over 0.4s.
        trans.localScale = originScale * 0.3f;
        Go.to(trans, 0.4f, new GoTweenConfig().scale(originScale).setEaseType(GoEaseType.BounceOut));
    }

    public void OnClick()
    {
        SoundManager.PlaySound((int)Global.GAME_SOUND.Click);
        var btnName = UICamera.lastHit.transform.name;
        switch (btnName)
        {
            case "Menu":
                Hide();
                // 进入选关
                Facade.Instance.SendNotification(Notifications.SHOW_SELECT_LEVEL);
                break;
            case "Restart":
                Hide();
                LevelItem.clickedItemName = SelectLevel.curBigLevel
                    + "_" + SelectLevel.curSubLevel;
                Facade.Instance.SendNotification(Notifications.ENTER_GAME,
                    "lv" + SelectLevel.curBigLevel);
                break;
            case "CheckOut":
                // Billing starts only when the platform reports support and no request is open;
                // later taps do nothing until Hide resets paymenting.
                if (TaltetixFacade.Instance.IsBillingSupported() && !paymenting)
                {
                    paymenting = true;
                    TaltetixFacade.Instance.DoBilling(5);
                }
                break;
        }
    }

    public override void Hide()
    {
        // Same resume conditions as the complete dialog. paymenting is reset only when the popup
        // was active.
        if (CommonUtil.GetActive(gameObject))
        {
            if (!firstHide && Game.instance != null && Game.camComplete)
            {
                Game.instance.resume(true);
            }
            paymenting = false;
        }
        base.Hide();
    }
}
