/*
 * Connects Facade notifications to the main menu and its popups. On registration it finds the
 * popup root by absolute path, prepares Loading, shows EndLoading and hides the menu's dialogs.
 * Only then does it send SHOW_MAIN with true, starting the delayed entrance. HandleNotification
 * routes the ids from ListNotificationInterests to MainMenu or a dialog. Notifications that change
 * scene unregister this mediator before Loading.Load, so it no longer reacts once the menu is
 * being left.
 */
using System.Collections.Generic;
using UnityEngine;
using NorvaDex.Interfaces;
using NorvaDex.Patterns;

public class MainMenuMediator : Mediator {

    private MainMenu main;
    private Loading loading;

    private ExitDlg exit;
    private SettingDlg setting;
    private ReviewDlg review;
    private GiftDlg giftDlg;

    public MainMenuMediator(MainMenu main) {
        this.main = main;
    }

    public override void OnRegister() {
        // GameObject.Find with a leading slash matches only this exact path from a root object; a
        // renamed node makes .transform fail here.
        Transform popup = GameObject.Find("/Popup/Camera/Anchor/Popup").transform;
        loading = popup.Find("Loading").GetComponent<Loading>();
        loading.init();
        EndLoading endLoading = popup.Find("EndLoading").GetComponent<EndLoading>();
        endLoading.Show();
        exit = popup.Find("ExitDlg").GetComponent<ExitDlg>();
        setting = popup.Find("Setting").GetComponent<SettingDlg>();
        review = popup.Find("ReviewDlg").GetComponent<ReviewDlg>();
        giftDlg = popup.Find("GiftDlg").GetComponent<GiftDlg>();

        // All dialogs start hidden, so BasePopupUI.HasUIShow reflects only dialogs opened later.
        exit.Hide();
        setting.Hide();
        review.Hide();
        giftDlg.Hide();

        SendNotification(Notifications.SHOW_MAIN, true);
    }

    public override IList<int> ListNotificationInterests() {
        List<int> notes = new List<int>();
        notes.Add(Notifications.SHOW_MAIN);
        notes.Add(Notifications.SHOW_SELECT_LEVEL);

        notes.Add(Notifications.SHOW_EXIT_DLG);

        notes.Add(Notifications.SHOW_SETTING);

        notes.Add(Notifications.SHOW_SHOP);

        notes.Add(Notifications.SHOW_REVIEW);

        notes.Add(Notifications.RECEIVE_PAYMENT_SUCCESS);
        notes.Add(Notifications.RECEIVE_PAYMENT_FAIL);

        notes.Add(Notifications.SHOW_GIFT_DLG);

        notes.Add(Notifications.MAIN_STOP_SCENE_RUN);

        return notes;
    }

    public override void HandleNotification(INotification notification) {
        object body = notification.Body;
        int name = notification.Name;

        switch (name) {
            case Notifications.SHOW_MAIN:
                // Body goes through ToString and bool.Parse, so a boxed true becomes "True" and
                // then true. A null body means no delay.
                main.Show(body == null ? false : bool.Parse(body.ToString()));
                break;
            case Notifications.SHOW_SELECT_LEVEL:
                Facade.Instance.RemoveMediator(MediatorName);
                loading.Load("SelectLevel");
                break;

            case Notifications.SHOW_EXIT_DLG:
                exit.Show();
                break;

            case Notifications.SHOW_SETTING:
                setting.Show();
                break;

            case Notifications.SHOW_SHOP:
                if (body == null) {
                    // A null body shows every shop button; any other body must be a bool, or the
                    // cast throws.
                    Global.shopShowAllBtn = true;
                }
                else {
                    Global.shopShowAllBtn = (bool)body;
                }
                // Records the return scene for the shop.
                Global.shopFromScene = "MainMenu";
                Facade.Instance.RemoveMediator(MediatorName);
                loading.Load("Shop");
                break;

            case Notifications.SHOW_REVIEW:
                review.Show();
                break;

            case Notifications.RECEIVE_PAYMENT_SUCCESS:
                // Body is the boxed int billingId from MainMenu's static payment handlers.
                main.receivePayment((int)body);
                break;

            case Notifications.RECEIVE_PAYMENT_FAIL:
                main.receivePaymentFail((int)body);
                break;

            case Notifications.SHOW_GIFT_DLG:
                // Only Exit and Setting are closed before the gift dialog opens; a null body
                // passes false.
                if (BasePopupUI.HasUIShow()) {
                    exit.Hide();
                    setting.Hide();
                }
                giftDlg.Show(body == null ? false : (bool)body);
                break;

            case Notifications.MAIN_STOP_SCENE_RUN:
                main.sceneRun.stopRun();
                break;
        }
    }
}
