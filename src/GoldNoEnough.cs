/*
 * A popup shown when gold runs short. The static fromId is -1 when the popup is opened plainly, or
 * holds the notification id of the popup that sent it here. Yes either bills item 2 or sends
 * GO_BANK. No sends fromId again after a short delay.
 */
using UnityEngine;
using NorvaDex.Interfaces;
using NorvaDex.Patterns;
using NorvaDex.Utils;
using NorvaDex;

public class GoldNoEnough : BasePopupUI
{
    public static int fromId = -1;

    public override void Show()
    {
        fromId = -1;
        base.Show();
    }

    public void Show(int id)
    {
        fromId = id;
        base.Show();
    }

    public void OnClick()
    {
        SoundManager.PlaySound(0);
        string btn = UICamera.lastHit.transform.name;
        switch (btn)
        {
            case "Yes":
                Hide();
                // When opened from another popup, Yes starts billing item 2; otherwise it sends
                // GO_BANK.
                if (fromId >= 0)
                {
                    if (TaltetixFacade.Instance.IsBillingSupported())
                    {
                        TaltetixFacade.Instance.DoBilling(2);
                    }
                }
                else
                {
                    Facade.Instance.SendNotification(Notifications.GO_BANK);
                }
                break;
            case "No":
                Hide();
                if (fromId >= 0)
                {
                    // After 0.2 s the calling popup is reopened, but only if no other popup has
                    // appeared in the meantime. For example, when MagnetNoEnough passes
                    // SHOW_MAGNET_NO_ENOUGH, pressing No brings the magnet popup back.
                    IceTimer.Start(0.2f, 1, null, () =>
                    {
                        if (!BasePopupUI.HasUIShow())
                        {
                            Facade.Instance.SendNotification(fromId);
                        }
                    }, true);
                }
                break;
        }
    }
}
