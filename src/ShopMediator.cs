/*
 * Connects the shop screen to the notification system. The constructor finds the shared popups
 * under a fixed scene path, initialises the loader, shows the EndLoading popup and hides the gold,
 * slot and gift dialogs. HandleNotification then sends each subscribed notification to the Shop or
 * to one of those dialogs. The two notifications that leave the shop unregister this mediator and
 * then pass a destination to the Loading component.
 */
using UnityEngine;
using System.Collections.Generic;
using NorvaDex.Interfaces;
using NorvaDex.Patterns;

public class ShopMediator : Mediator
{
	private Loading loading;

	private Shop shop;
	private GoldNoEnough goldNoEnough;
	private SlotDlg slot;
	private GiftDlg giftDlg;

	public ShopMediator(Shop shopDlg)
	{
		// Transform.Find returns null for a missing child, so each named popup below must exist or
		// the chained GetComponent call throws.
		Transform popup = GameObject.Find("/Popup/Camera/Anchor/Popup").transform;
		loading = popup.Find("Loading").GetComponent<Loading>();
		loading.init();
		EndLoading endLoading = popup.Find("EndLoading").GetComponent<EndLoading>();
		endLoading.Show();
		goldNoEnough = popup.Find("GoldNoEnough").GetComponent<GoldNoEnough>();
		slot = popup.Find("SlotDlg").GetComponent<SlotDlg>();
		giftDlg = popup.Find("GiftDlg").GetComponent<GiftDlg>();
		shop = shopDlg;

		goldNoEnough.Hide();
		slot.Hide();
		giftDlg.Hide();
	}

	public override void OnRegister()
	{
	}

	/// <summary>
	/// Only names returned here reach HandleNotification, so a new case there also needs its name
	/// added to this list.
	/// </summary>
	public override IList<int> ListNotificationInterests()
	{
		List<int> notitions = new List<int>();

		notitions.Add(Notifications.GO_BANK);
		notitions.Add(Notifications.SHOW_GOLD_NO_ENOUGH);
		notitions.Add(Notifications.SHOW_SLOT);
		notitions.Add(Notifications.UPDATE_SHOP_PROP_NUM);
		notitions.Add(Notifications.SHOP_BACK);
		notitions.Add(Notifications.RECEIVE_PAYMENT_SUCCESS);
		notitions.Add(Notifications.RECEIVE_PAYMENT_FAIL);
		notitions.Add(Notifications.SHOW_GIFT_DLG);
		notitions.Add(Notifications.ENTER_GAME);

		return notitions;
	}

	public override void HandleNotification(INotification notification)
	{
		object body = notification.Body;
		switch (notification.Name)
		{
			case Notifications.GO_BANK:
				shop.goBank();
				break;
			case Notifications.SHOW_GOLD_NO_ENOUGH:
				// A null body becomes -1. Otherwise the body must be an int, such as the
				// -1 that SlotDlg sends in the shop.
				goldNoEnough.Show(body == null ? -1 : (int)body);
				break;
			case Notifications.SHOW_SLOT:
				// A null body opens the slot dialog in its shop mode; otherwise the body must be a
				// boxed bool.
				bool levelComplete = false;
				if (body != null)
				{
					levelComplete = (bool)body;
				}
				slot.Show(levelComplete);
				break;
			case Notifications.UPDATE_SHOP_PROP_NUM:
				shop.updatePropNums();
				break;
			case Notifications.SHOP_BACK:
				// The mediator is removed first so that it stops taking notifications before the
				// load begins.
				Facade.Instance.RemoveMediator(MediatorName);
				loading.Load(Global.shopFromScene);
				break;
			case Notifications.RECEIVE_PAYMENT_SUCCESS:
				// Both payment cases cast the body straight to int, so the sender must supply one.
				shop.receivePayment((int)body);
				break;
			case Notifications.RECEIVE_PAYMENT_FAIL:
				shop.receivePaymentFail((int)body);
				break;
			case Notifications.SHOW_GIFT_DLG:
				giftDlg.Show(body == null ? false : (bool)body);
				break;
			case Notifications.ENTER_GAME:
				Facade.Instance.RemoveMediator(MediatorName);
				// The body's ToString result goes to the loader, so the body must not be null
				// here.
				loading.Load(body.ToString());
				break;
		}
	}
}
