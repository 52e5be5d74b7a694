/*
 * Confirms or cancels quitting. Yes hides the dialog, plays the exit sound, sends
 * MAIN_STOP_SCENE_RUN, and calls Application.Quit from a timer started with 0.3f rather than at
 * once. No plays a click and closes.
 */
using NorvaDex.Utils;
using UnityEngine;
using NorvaDex.Patterns;
using NorvaDex.Interfaces;

public class ExitDlg : BasePopupUI
{
    public override void Show()
    {
        base.Show();
    }

    public void OnClick()
    {
        var btnName = UICamera.lastHit.transform.name;
        switch (btnName)
        {
            case "Yes":
                Hide();
                SoundManager.PlaySound((int)Global.MAIN_MENU_SOUND.Exit);
                // 退出游戏
                Facade.Instance.SendNotification(Notifications.MAIN_STOP_SCENE_RUN);
                IceTimer.Start(0.3f, 1, null, () =>
                {
                    Application.Quit();
                });
                break;
            case "No":
                SoundManager.PlaySound((int)Global.MAIN_MENU_SOUND.Click);
                Hide();
                break;
        }
    }
}
