/*
 * A gift popup whose Cancel behaviour depends on three static flags set from elsewhere:
 * levelComplete (set by Show), SlotDlg.toGiftDlg and enterGame. Cancel clears each flag that is
 * set and sends its follow-up notification. Buy starts billing item 5, and the paymenting flag,
 * which Hide resets, stops a second request from being made.
 */
using UnityEngine;
using NorvaDex.Interfaces;
using NorvaDex.Patterns;
using NorvaDex.Utils;

public class GiftDlg : BasePopupUI
{
    public static bool levelComplete = false;
    public static bool paymenting = false;
    public static bool enterGame = false;

    public void Show(bool levelComplete)
    {
        // The flag is stored before the active check, so calling Show again while the popup is
        // open still updates it.
        GiftDlg.levelComplete = levelComplete;
        if (CommonUtil.GetActive(gameObject))
        {
            return;
        }
        base.Show();
        Transform tf = transform;
        Vector3 scale = tf.localScale;
        // The popup starts at 30 % of its scale and bounces back to full size over 0.4 s.
        tf.localScale = scale * 0.3f;
        Go.to(tf, 0.4f, new GoTweenConfig().scale(scale, false).setEaseType(GoEaseType.BounceOut));
    }

    public void OnClick()
    {
        SoundManager.PlaySound(0);
        string btn = UICamera.lastHit.transform.name;
        switch (btn)
        {
            case "Cancel":
                Hide();
                if (GiftDlg.levelComplete)
                {
                    GiftDlg.levelComplete = false;
                    Facade.Instance.SendNotification(Notifications.SHOW_COMPLETE_DLG, true);
                }
                if (SlotDlg.toGiftDlg)
                {
                    SlotDlg.toGiftDlg = false;
                    Facade.Instance.SendNotification(Notifications.SHOW_COMPLETE_BTNS);
                }
                if (GiftDlg.enterGame)
                {
                    GiftDlg.enterGame = false;
                    Facade.Instance.SendNotification(Notifications.SHOW_SHOP, false);
                }
                break;
            case "Buy":
                // Once billing starts, further Buy clicks do nothing until Hide clears paymenting.
                // Outside level completion, the popup stays open while billing runs.
                if (TaltetixFacade.Instance.IsBillingSupported() && !paymenting)
                {
                    paymenting = true;
                    TaltetixFacade.Instance.DoBilling(5);
                }
                if (GiftDlg.levelComplete)
                {
                    Hide();
                }
                break;
        }
    }

    public override void Hide()
    {
        if (CommonUtil.GetActive(gameObject))
        {
            // The game is resumed only when an open popup closes and Game.camComplete is set.
            if (!firstHide && Game.instance != null && Game.camComplete)
            {
                Game.instance.resume(true);
            }
            paymenting = false;
        }
        base.Hide();
    }
}
