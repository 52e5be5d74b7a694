using UnityEngine;
using System.Collections.Generic;
using NorvaDex.Interfaces;
using NorvaDex.Patterns;

/// <summary>
/// Mediator for the shop scene: routes shop notifications to the Shop and to the popup dialogs.
/// </summary>
public class ShopMediator : Mediator
{
	private Loading loading;

	private Shop shop;
	private GoldNoEnough goldNoEnough;
	private SlotDlg slot;
	private GiftDlg giftDlg;

	/// <summary>
	/// Expects the Popup anchor to hold Loading, EndLoading, GoldNoEnough, SlotDlg and GiftDlg
	/// children. The three dialogs start hidden.
	/// </summary>
	public ShopMediator(Shop shopDlg)
	{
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

	public override IList<int> ListNotificationInterests()
	{
		List<int> notitions = new List<int>();

		notitions.Add(Constants.GO_TO_BANKE);
		notitions.Add(Constants.GOLD_NO_ENOUGH);
		notitions.Add(Constants.SLOT_FINISH);
		notitions.Add(Constants.LOAD_SHOP_TO_MAIN_MENU);
		notitions.Add(Constants.LOAD_SHOP_FROM_SCENE);
		notitions.Add(Constants.PAYMENT_SUCCESS);
		notitions.Add(Constants.PAYMENT_FAIL);
		notitions.Add(Constants.SHOW_GIFT_DLG);
		notitions.Add(Constants.LOAD_SCENE_FROM_GIFT_LEVEL);

		return notitions;
	}

	public override void HandleNotification(INotification notification)
	{
		object body = notification.Body;
		switch (notification.Name)
		{
			case Constants.GO_TO_BANKE:
				shop.goBank();
				break;
			case Constants.GOLD_NO_ENOUGH:
				// A null body becomes -1. Otherwise the body must be an int, such as the
				// SLOT_FINISH value that SlotDlg sends.
				goldNoEnough.Show(body == null ? -1 : (int)body);
				break;
			case Constants.SLOT_FINISH:
				bool levelComplete = false;
				if (body != null)
				{
					levelComplete = (bool)body;
				}
				slot.Show(levelComplete);
				break;
			case Constants.LOAD_SHOP_TO_MAIN_MENU:
				shop.updatePropNums();
				break;
			case Constants.LOAD_SHOP_FROM_SCENE:
				// Unregister before loading so this mediator stops receiving notifications while
				// the scene changes.
				Facade.Instance.RemoveMediator(MediatorName);
				loading.Load(Global.shopFromScene);
				break;
			case Constants.PAYMENT_SUCCESS:
				// Payment bodies are cast straight to int, so senders must always attach one.
				shop.receivePayment((int)body);
				break;
			case Constants.PAYMENT_FAIL:
				shop.receivePaymentFail((int)body);
				break;
			case Constants.SHOW_GIFT_DLG:
				giftDlg.Show(body == null ? false : (bool)body);
				break;
			case Constants.LOAD_SCENE_FROM_GIFT_LEVEL:
				Facade.Instance.RemoveMediator(MediatorName);
				// The body's string form is passed to Load as the scene to open.
				loading.Load(body.ToString());
				break;
		}
	}
}
