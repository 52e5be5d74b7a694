/*
 * Presents a popup offering the secret car for purchase, with a 3D model of the car rendered by a
 * separate camera. Show is skipped when the popup is open, the car is dying or HasUIShow reports
 * true. Show raises the effect camera's depth and activates the model. The popup then either
 * starts billing or goes to the completion dialog, and Hide deactivates the model.
 */
using UnityEngine;
using NorvaDex.Utils;
using NorvaDex.Patterns;

public class SecretCarDlg : BasePopupUI
{
    public Transform secretCarTrans;

    private Camera effectCamera;
    
    public override void Show()
    {
        if (CommonUtil.GetActive(gameObject) || PlayerCar.dying)
        {
            return;
        }
        if (HasUIShow()) return;
        if (effectCamera == null)
        {
            effectCamera = secretCarTrans.parent.GetComponent<Camera>();
        }
        // The effect camera is found on the model's parent the first time, and its depth is raised
        // to 25 for each Show.
        effectCamera.depth = 25;
        secretCarTrans.gameObject.SetActiveRecursively(true);

        base.Show();
        // Set after base.Show so this popup's background opacity replaces the one base.Show sets.
        bg.alpha = 0.6f;

        enabled = false;
	}

    public void OnClick()
    {
        string name = UICamera.lastHit.transform.name;
        SoundManager.PlaySound((int)Global.GAME_SOUND.Click);
        switch (name)
        {
            case "Buy":
                if (TaltetixFacade.Instance.IsBillingSupported())
                {
                    TaltetixFacade.Instance.DoBilling(Global.BUY_SECRET_CAR);
                }
                // The popup closes whether or not billing started; on success,
                // PaymentDlg.receivePayment opens the completion dialog.
                Hide();
                break;
            case "Close":
                Hide();
                Facade.Instance.SendNotification(Notifications.SHOW_COMPLETE_DLG, true);
                break;
        }
    }

    public override void Hide()
    {
        secretCarTrans.gameObject.SetActiveRecursively(false);
        base.Hide();
    }
}
