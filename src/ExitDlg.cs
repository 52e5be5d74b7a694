using NorvaDex.Utils;
using NorvaDex.Components;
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
                SoundManager.PlaySound(SoundType.BUTTON_EXIT);
                // 退出游戏
                Facade.Instance.SendNotification(NotifyConst.EXIT);
                // Quit waits 0.3 s so the exit notification and sound can play first.
                IceTimer.Start(0.3f, 1, null, () =>
                {
                    Application.Quit();
                });
                break;
            case "No":
                SoundManager.PlaySound(SoundType.BUTTON);
                Hide();
                break;
        }
    }
}
