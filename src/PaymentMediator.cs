/*
 * Connects PaymentDlg to the notification system for its scene. On registration it finds the
 * loading widgets by absolute path and starts the end-loading step with the popup's Show as the
 * callback. Payment success and failure bodies are cast to the purchase index and passed to the
 * dialog. SHOW_SELECT_LEVEL unregisters the mediator and loads the level-select scene.
 */
using UnityEngine;
using System.Collections;
using NorvaDex.Patterns;
using NorvaDex.Interfaces;
using System.Collections.Generic;

public class PaymentMediator : Mediator
{
    private PaymentDlg payment;
    private Loading load;
    private EndLoading endLoad;

    public PaymentMediator(PaymentDlg payment)
    {
        this.payment = payment;
    }

    public override void OnRegister()
    {
        Transform trans = GameObject.Find("/Payment/Camera/Anchor/Payment").transform;

        load = trans.Find("Loading").GetComponent<Loading>(); load.init();
        endLoad = trans.Find("EndLoading").GetComponent<EndLoading>();
        endLoad.Show(payment.Show);
    }

    public override IList<int> ListNotificationInterests()
    {
        List<int> list = new List<int>();
        list.Add(Notifications.RECEIVE_PAYMENT_SUCCESS);
        list.Add(Notifications.RECEIVE_PAYMENT_FAIL);
        list.Add(Notifications.SHOW_SELECT_LEVEL);
        return list;
    }

    public override void HandleNotification(INotification notification)
    {
        object data = notification.Body;
        int nid = notification.Name;
        switch (nid)
        {
            case Notifications.RECEIVE_PAYMENT_SUCCESS:
                payment.receivePayment((int)data);
                break;
            case Notifications.RECEIVE_PAYMENT_FAIL:
                payment.receivePaymentFail((int)data);
                break;
            case Notifications.SHOW_SELECT_LEVEL:
                // Removing the mediator first stops it from handling any further notifications
                // while the scene loads.
                Facade.Instance.RemoveMediator(MediatorName);
                load.Load("SelectLevel");
                break;
        }
    }
}
