/*
 * Connects the game scene's popup dialogs to the notification system. OnRegister runs first: it
 * finds each dialog by its child name under the popup root, prepares the loading screen, shows
 * EndLoading and hides every dialog. HandleNotification then switches on the notification id. It
 * either opens or closes a dialog, passing along the body cast to the type that dialog expects, or
 * it leaves the scene by removing this mediator and loading a scene by name. Payment results go to
 * GameUI.instance, and the shop request also sets two Global fields that the Shop scene reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorvaDex.Interfaces;
using NorvaDex.Patterns;
using NorvaDex.Utils;

public class GameUIMediator : Mediator
{
    /// <summary>
    /// Set once in OnRegister; every case in HandleNotification dereferences these without a null
    /// check.
    /// </summary>
    private PauseDlg pause;
    private CompleteDlg complete;
    private Loading loading;
    private FailedDlg failed;
    private HelpDlg help;
    private MagnetNoEnough magnetNoEnough;
    private ShieldNoEnough shieldNoEnough;
    private ReviveDlg revive;
    private ReviewDlg review;
    private SlotDlg slot;
    private GoldNoEnough goldNoEnough;
    private AllHelp allHelp;
    private GiftDlg giftDlg;
    private SecretCarDlg secretCarDlg;


    public GameUIMediator() { }

    public override void OnRegister()
    {
        Transform guiRoot = GameObject.Find("/UIRoot/Camera/Anchor/GameUI").transform;
        // Dialogs are found by exact child name. If a child is renamed, Transform.Find returns
        // null and the following GetComponent call throws.
        Transform popupRoot = GameObject.Find("/Popup/Camera/Anchor/Popup").transform;
        pause = popupRoot.Find("Pause").GetComponent<PauseDlg>();
        complete = popupRoot.Find("Complete").GetComponent<CompleteDlg>();
        failed = popupRoot.Find("Failed").GetComponent<FailedDlg>();
        help = popupRoot.Find("Help").GetComponent<HelpDlg>();
        loading = popupRoot.Find("Loading").GetComponent<Loading>();
        // init caches the loading screen's children and hides it. Load relies on those cached
        // fields, so init must run before any scene change below.
        loading.init();
        EndLoading end = popupRoot.Find("EndLoading").GetComponent<EndLoading>();
        end.Show(null);
        magnetNoEnough = popupRoot.Find("MagnetNoEnough").GetComponent<MagnetNoEnough>();
        shieldNoEnough = popupRoot.Find("ShieldNoEnough").GetComponent<ShieldNoEnough>();
        revive = popupRoot.Find("Revive").GetComponent<ReviveDlg>();
        review = popupRoot.Find("ReviewDlg").GetComponent<ReviewDlg>();
        slot = popupRoot.Find("SlotDlg").GetComponent<SlotDlg>();
        goldNoEnough = popupRoot.Find("GoldNoEnough").GetComponent<GoldNoEnough>();
        allHelp = popupRoot.Find("AllHelp").GetComponent<AllHelp>();
        giftDlg = popupRoot.Find("GiftDlg").GetComponent<GiftDlg>();
        secretCarDlg = popupRoot.Find("SecretCarDlg").GetComponent<SecretCarDlg>();
        // Every dialog starts hidden, so the scene opens with no popup showing.
        pause.Hide();
        complete.Hide();
        failed.Hide();
        help.Hide();
        magnetNoEnough.Hide();
        shieldNoEnough.Hide();
        revive.Hide();
        review.Hide();
        slot.Hide();
        goldNoEnough.Hide();
        allHelp.Hide();
        giftDlg.Hide();
        secretCarDlg.Hide();
    }

    /// <summary>
    /// Under this mediator pattern, an id handled in HandleNotification also has to appear in this
    /// list before it will be delivered.
    /// </summary>
    public override IList<int> ListNotificationInterests()
    {
        List<int> list = new List<int>();
        list.Add(Notifications.SHOW_SELECT_LEVEL);
        list.Add(Notifications.SHOW_COMPLETE_DLG);
        list.Add(Notifications.SHOW_PAUSE_DLG);
        list.Add(Notifications.ENTER_GAME);
        list.Add(Notifications.SHOW_FAILED);
        list.Add(Notifications.SHOW_HELP);
        list.Add(Notifications.SHOW_MAGNET_NO_ENOUGH);
        list.Add(Notifications.SHOW_SHIELD_NO_ENOUGH);
        list.Add(Notifications.SHOW_REVIVE);
        list.Add(Notifications.SHOW_REVIEW);
        list.Add(Notifications.SHOW_SLOT);
        list.Add(Notifications.SHOW_COMPLETE_BTNS);
        list.Add(Notifications.RECEIVE_PAYMENT_SUCCESS);
        list.Add(Notifications.RECEIVE_PAYMENT_FAIL);
        list.Add(Notifications.HIDE_MAGNET_NO_ENOUGH);
        list.Add(Notifications.HIDE_SHIELD_NO_ENOUGH);
        list.Add(Notifications.SHOW_GOLD_NO_ENOUGH);
        list.Add(Notifications.SHOW_ALL_HELP);
        list.Add(Notifications.SHOW_MAIN);
        list.Add(Notifications.SHOW_GIFT_DLG);
        list.Add(Notifications.SHOW_PAYMENT_DLG);
        list.Add(Notifications.SHOW_SECRET_CAR_DLG);
        list.Add(Notifications.SHOW_SHOP);
        return list;
    }

    public override void HandleNotification(INotification notification)
    {
        // The body's type depends on the id: bool for complete, slot, gift and shop; int for help,
        // payment and gold; any object whose string is a scene name for ENTER_GAME.
        object body = notification.Body;
        int name = notification.Name;
        switch (name)
        {
            case Notifications.SHOW_SELECT_LEVEL:
                // The mediator is removed before the scene loads, so this scene's dialogs receive
                // no further notifications while it is being left.
                Facade.Instance.RemoveMediator(MediatorName);
                loading.Load("SelectLevel");
                break;

            case Notifications.SHOW_PAUSE_DLG:
                pause.Show();
                break;

            case Notifications.SHOW_COMPLETE_DLG:
                // A null body defaults to true. A body that is not a boxed bool throws when
                // unboxed.
                complete.Show(body != null ? (bool)body : true);
                break;

            case Notifications.ENTER_GAME:
                Facade.Instance.RemoveMediator(MediatorName);
                // Needs a non-null body, because ToString is called on it and the result is used
                // as the scene name.
                loading.Load(body.ToString());
                break;

            case Notifications.SHOW_FAILED:
                // Help and both not-enough popups are closed first, so the failed dialog does not
                // open on top of them.
                help.Hide();
                magnetNoEnough.Hide();
                shieldNoEnough.Hide();
                failed.Show();
                break;

            case Notifications.SHOW_HELP:
                // With no body the help id is 0. HelpDlg.Show then clamps the id into the range of
                // its detail frames.
                int pid = 0;
				if (body != null)
				{
					pid = (int)body;
				}
                help.Show(pid);
                break;

            case Notifications.SHOW_MAGNET_NO_ENOUGH:
                magnetNoEnough.Show();
                break;

            case Notifications.SHOW_SHIELD_NO_ENOUGH:
                shieldNoEnough.Show();
                break;

            case Notifications.SHOW_REVIVE:
                revive.Show();
                break;

            case Notifications.SHOW_REVIEW:
                review.Show();
                break;

            case Notifications.SHOW_SLOT:
                // A null body means show, for example when the slot dialog is opened with no
                // argument.
                bool show = true;
                if (body != null)
                {
                    show = (bool)body;
                }
                slot.Show(show);
                break;

            case Notifications.SHOW_COMPLETE_BTNS:
                // SHOW_COMPLETE_BTNS is sent by GiftDlg when the player cancels a gift that was opened
                // from the slot dialog.
                complete.showBtns();
                break;

            case Notifications.RECEIVE_PAYMENT_SUCCESS:
                // The body must be a boxed int. It is forwarded to GameUI unchanged.
                GameUI.instance.receivePayment((int)body);
                break;

            case Notifications.RECEIVE_PAYMENT_FAIL:
                GameUI.instance.receivePaymentFail((int)body);
                break;

            case Notifications.HIDE_MAGNET_NO_ENOUGH:
                magnetNoEnough.Hide();
                break;

            case Notifications.HIDE_SHIELD_NO_ENOUGH:
                shieldNoEnough.Hide();
                break;

            case Notifications.SHOW_GOLD_NO_ENOUGH:
                // The body is the notification id to send again if the player declines, as
                // MagnetNoEnough.buy sends SHOW_MAGNET_NO_ENOUGH.
                goldNoEnough.Show((int)body);
                break;

            case Notifications.SHOW_ALL_HELP:
                allHelp.Show();
                break;

            case Notifications.SHOW_MAIN:
                Facade.Instance.RemoveMediator(MediatorName);
                loading.Load("MainMenu");
                break;

            case Notifications.SHOW_GIFT_DLG:
                // A null body defaults to false here, not true as for the complete dialog. GiftDlg
                // stores this value, and it decides whether Cancel reopens the complete dialog.
                giftDlg.Show(body != null ? (bool)body : false);
                break;
            case Notifications.SHOW_PAYMENT_DLG:
                Facade.Instance.RemoveMediator(MediatorName);
                loading.Load("Payment");
                break;
            case Notifications.SHOW_SECRET_CAR_DLG:
                secretCarDlg.Show();
                break;
            case Notifications.SHOW_SHOP:
                // A null body shows all shop buttons. GiftDlg sends false when it was opened on
                // entering the game.
                if(body == null)
                    Global.shopShowAllBtn = true;
                else
                    Global.shopShowAllBtn = (bool)body;
                // The Shop scene's origin is always recorded as SelectLevel, whatever scene sent
                // the request.
                Global.shopFromScene = "SelectLevel";
                Facade.Instance.RemoveMediator(MediatorName);
                loading.Load("Shop");
                break;
        }
    }
}
