/*
 * Offers a paid revive after the car dies, with a gold price that rises with each revive. Show
 * pauses the game and sets the price. OnClick either deducts the gold and revives the car, or
 * passes control to the failed screen.
 */
using UnityEngine;
using NorvaDex.Utils;
using NorvaDex.Patterns;

public class ReviveDlg : BasePopupUI
{
    /// <summary>
    /// Static, so the count persists across dialog instances; each successful revive raises the
    /// next price.
    /// </summary>
    public static int reviveCount = 0;

    private AnimNum goldNum;

    /// <summary>
    /// Static flag that is set in Show and cleared in Hide, so other code can check whether the
    /// dialog is open.
    /// </summary>
    public static bool isShow = false;
	
	public override void Show()
    {
        if (CommonUtil.GetActive(gameObject)) return;
        Facade.Instance.SendNotification(Notifications.UI_DEACTIVATE);
        Facade.Instance.SendNotification(Notifications.COMMON_UI_SHOW);

        if (Game.instance != null)
        {
            Game.instance.pause();
        }
        GameUI.instance.endProgress();
        Transform trans = this.transform;
        if (goldNum == null)
        {
            goldNum = trans.Find("GoldNum").GetComponent<AnimNum>();
        }
        // The price is (count + 1) × 5000: 5000 for the first revive, 10000 for the second, 15000
        // for the third.
        goldNum.setNum((reviveCount + 1) * 5000);
        isShow = true;
        base.Show();
    }

    public void OnClick()
    {
        string name = UICamera.lastHit.transform.name;
        switch (name)
        {
            case "Buy":
                SoundManager.PlaySound((int)Global.GAME_SOUND.Buy);

                LocalDB.resetGold();
                Hide();
                // The gold check uses the price currently displayed; if gold is short, the failed
                // screen opens with the no-gold reason.
                if (LocalDB.gold >= goldNum.curNum())
                {
                    LocalDB.updateGold(-goldNum.curNum());
                    reviveCount++;
                    Game.instance.revive();
                }
                else
                {
                    Facade.Instance.SendNotification(Notifications.SHOW_FAILED , Notifications.FAILED_NOGOLD);
                }
                break;
            case "Close":
                SoundManager.PlaySound((int)Global.GAME_SOUND.Click);

                Hide();
                // Closing sends SHOW_FAILED with no reason body.
                Facade.Instance.SendNotification(Notifications.SHOW_FAILED);
                break;
        }
    }

    public override void Hide()
    {
        isShow = false;
        base.Hide();
    }
}
