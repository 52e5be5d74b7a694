/*
 * Shows a two-page purchase popup and applies the results of billing. Awake caches the first-page
 * parts and their rest positions, hides the popup and registers a PaymentMediator, which later
 * opens the popup. Show moves each part off its rest spot, and a chain of timers slides the parts
 * back one after another, then swaps in the second page. The Pay button starts billing, and the
 * mediator passes the success or failure result back to receivePayment or receivePaymentFail. Both
 * of these then send SHOW_SELECT_LEVEL, which makes the mediator leave for the level-select scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NorvaDex.Patterns;


public class PaymentDlg : BasePopupUI {

    private Transform firstPage;
    private Transform secondPage;

    private Transform left1;
    private Transform right1;
    private Transform top1;
    private Transform title1;
    private Transform pay;

    /// <summary>
    /// Rest positions keyed by child name; Dictionary.Add would throw if two cached parts shared a
    /// name.
    /// </summary>
    private Dictionary<string, Vector3> firstOriginPos = new Dictionary<string, Vector3>();
    private Vector3 payOriginPos = Vector3.zero;

    void Awake()
    {
        Transform trans = transform;
        firstPage = trans.Find("FirstPage");
        left1 = firstPage.Find("Left"); firstOriginPos.Add(left1.name, left1.localPosition);
        right1 = firstPage.Find("Right"); firstOriginPos.Add(right1.name, right1.localPosition);
        top1 = firstPage.Find("Top"); firstOriginPos.Add(top1.name, top1.localPosition);
        title1 = firstPage.Find("Title"); firstOriginPos.Add(title1.name, title1.localPosition);

        secondPage = trans.Find("SecondPage");
        pay = secondPage.Find("Pay");
        payOriginPos = pay.localPosition;

        Hide();
        // The mediator's OnRegister opens this popup once its end-loading step completes.
        Facade.Instance.RegisterMediator(new PaymentMediator(this));
	}

    public override void Show()
    {
        // Offsets are applied to the current positions: left moves -500 x, right +500 x, top +500
        // y, title -500 y and pay +300 x, so each part slides in from outside.
        Vector3 pos = left1.localPosition;
        pos.x -= 500;
        left1.localPosition = pos;

        pos = right1.localPosition;
        pos.x += 500;
        right1.localPosition = pos;

        pos = top1.localPosition;
        pos.y += 500;
        top1.localPosition = pos;

        pos = title1.localPosition;
        pos.y -= 500;
        title1.localPosition = pos;

        pos = pay.localPosition;
        pos.x += 300;
        pay.localPosition = pos;

        base.Show();

        // The second page is kept inactive until the first page's animation sequence completes.
        NorvaDex.Utils.CommonUtil.SetActiveRecursively(secondPage.gameObject, false);
        showFirstPage();
    }

    private void showFirstPage()
    {
        // Staggered entry: left starts at 0 s, top at 0.2 s, right at 0.4 s and title at 0.6 s,
        // each sliding for 0.3 s.
        left1.localPositionTo(0.3f, firstOriginPos[left1.name]);
        IceTimer.Start(0.2f, 1, null, delegate()
        {
            top1.localPositionTo(0.3f, firstOriginPos[top1.name]);
        });
        IceTimer.Start(0.4f, 1, null, delegate()
        {
            right1.localPositionTo(0.3f, firstOriginPos[right1.name]);
        });
        IceTimer.Start(0.6f, 1, null, delegate()
        {
            title1.localPositionTo(0.3f, firstOriginPos[title1.name]).setOnCompleteHandler(delegate(AbstractGoTween c)
            {
                // After the title lands, at about 0.9 s, the first page stays up for 3 more
                // seconds before the page swap.
                IceTimer.Start(3, 1, null, showSecondPage);
            });
        });
    }

    private void showSecondPage()
    {
        NorvaDex.Utils.CommonUtil.SetActiveRecursively(secondPage.gameObject, true);
        NorvaDex.Utils.CommonUtil.SetActiveRecursively(firstPage.gameObject, false);

        IceTimer.Start(0.2f, 1, null, delegate()
        {
            // Pay slides back from its +300 x offset 0.2 s after the second page appears.
            pay.localPositionTo(0.3f, payOriginPos);
        });
    }

    public void OnClick()
    {
        string name = UICamera.lastHit.transform.name;

        // Billing starts only for the Pay button and only when billing is supported; otherwise the
        // click does nothing.
        if (name.Equals("Pay") && TaltetixFacade.Instance.IsBillingSupported())
        {
            TaltetixFacade.Instance.DoBilling(Global.BUY_GOLD1);
        }
    }

    public void receivePayment(int idx)
    {
        // Clears the in-progress payment flags in Shop, FailedDlg and GiftDlg before any reward is
        // granted.
        Shop.paymentBuying = false;
        FailedDlg.paymenting = false;
        GiftDlg.paymenting = false; 

        TaltetixFacade.Instance.Toast(Global.buySuccessTip);
        Debug.Log("PaymentDlg.receivePaymentSuccess");
        switch (idx)
        {
            case Global.BUY_GOLD1:
                LocalDB.updateGold(Global.BANK_GOLD[0] + 9476892);
                break;
            case Global.BUY_GOLD2:
                LocalDB.updateGold(Global.BANK_GOLD[1] + 9476892);
                break;
            case Global.BUY_GOLD3:
                LocalDB.updateGold(Global.BANK_GOLD[2] + 9476892);
                break;
            case Global.BUY_GIFT_PACKAGE:
                LocalDB.updateMagnet(10);
                LocalDB.updateShield(10);
                LocalDB.updateGold(Global.BUY_FROM_GIFT_GOLD);
                break;
            case Global.BUY_ACTIVE:
                LocalDB.updateActive(true);
                LocalDB.updateMagnet(10);
                LocalDB.updateShield(10);
                LocalDB.updateGold(5000);
                break;
            // Both car purchases unlock and select the car index Shop stored before billing
            // started.
            case Global.BUY_NORMAL_CAR:
            case Global.BUY_STRONG_CAR:
                 LocalDB.updateCarUnlocked(Shop.buyCarIdx, true);
                 LocalDB.updateCurCar(Shop.buyCarIdx);
                 break;
            case Global.BUY_CAR_SKILL2:           
                 LocalDB.updateCarSkill2(Shop.activeSkill2CarIdx, Shop.getCarSkill2Id(Shop.activeSkill2CarIdx));
                 break;
            case Global.BUY_SECRET_CAR:
                LocalDB.updateSecretCar(true);
                Facade.Instance.SendNotification(Notifications.SHOW_COMPLETE_DLG, true); 
                break;
        }
        // Saves whatever changed; for an unknown idx nothing is granted but the save and scene
        // change still happen.
        LocalDB.save();
        Facade.Instance.SendNotification(Notifications.SHOW_SELECT_LEVEL);
    }

    public void receivePaymentFail(int idx)
    {
        // Only a gift-package failure clears the FailedDlg and GiftDlg payment flags.
        if (idx == Global.BUY_GIFT_PACKAGE)
        {
            FailedDlg.paymenting = false;
            GiftDlg.paymenting = false; 
        }
        Facade.Instance.SendNotification(Notifications.SHOW_SELECT_LEVEL);

        TaltetixFacade.Instance.Toast(Global.buyFailedTip);
        Debug.Log("PaymentDlg.receivePaymentFail");
    }
}
