/*
 * Shows the review-request popup, which pauses any running game and sets its label text. A "Yes"
 * click records the review and opens the vote link when voting is on. "Yes", "No" and Escape all
 * close the popup and return to level select.
 */
using UnityEngine;
using NorvaDex.Utils;
using NorvaDex.Patterns;

public class ReviewDlg : BasePopupUI
{
    private UILabel tip;
    
	void Update()
    {
        // Escape counts as declining; a key counts for one frame, so it is read each frame.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Hide();
            Facade.Instance.SendNotification(Notifications.SHOW_SELECT_LEVEL);
        }
	}

    public override void Show()
    {
        // A second Show while the popup is open is ignored.
        if (CommonUtil.GetActive(gameObject)) return;

        if (Game.instance != null)
        {
            Game.instance.pause();
            GameUI.instance.endProgress();
        }
        if (tip == null)
        {
            tip = transform.Find("Tips").GetComponent<UILabel>();
        }
        tip.text = "THX FOR GIVING US REVIEW.\nYOU WILL GET THIS GAME FOREVER\nFREE AS REWARDS.";

        base.Show();

        // Turns on Update so Escape can be detected while the popup is open.
        enabled = true;
    }

    public void OnClick()
    {
        SoundManager.PlaySound((int)Global.MAIN_MENU_SOUND.Click);

        string name = UICamera.lastHit.transform.name;

        switch (name)
        {
            case "Yes":
                // The vote link opens only when voting is on, but the review is recorded either
                // way.
                if (TaltetixConf.voteOn)
                {
                    Application.OpenURL(TaltetixConf.voteUrl);
                }
                LocalDB.updateReview(1);
                Hide();
                Facade.Instance.SendNotification(Notifications.SHOW_SELECT_LEVEL);
                break;
            case "No":
                Hide();
                Facade.Instance.SendNotification(Notifications.SHOW_SELECT_LEVEL);
                break;
        }
    }
}
