using UnityEngine;
using NorvaDex.Interfaces;
using NorvaDex.Patterns;
using NorvaDex.Utils;

/// <summary>
/// curHelpId stays -1 while hidden; showing the same id twice in a row is ignored.
/// </summary>
public class HelpDlg : BasePopupUI
{
    public static int curHelpId = -1;
    public const float GRAVITY_UPBOUND = 30;
    public const float GRAVITY_LOWBOUND = -30;
    bool mouseDown = false;
    UISpriteAnimation detail;
    UISpriteAnimation icon;
    UISpriteAnimation title;
    float showTime = 0f;

    public void Show(int id)
    {
        if (CommonUtil.GetActive(gameObject) || (curHelpId == id))
        {
            return;
        }
        if (Game.instance != null)
        {
            Game.instance.pause(false);
        }
        curHelpId = id;
        Transform tf = transform;

        if(detail == null)
        {
            detail = tf.Find("Detail").GetComponent<UISpriteAnimation>();
            detail.RebuildSpriteList();
            icon = tf.Find("Icon").GetComponent<UISpriteAnimation>();
            icon.RebuildSpriteList();
            title = tf.Find("Title").GetComponent<UISpriteAnimation>();
            title.RebuildSpriteList();
        }

        // Out-of-range ids are clamped: with 10 frames, id 12 shows frame 9.
        if (id < 0)
        {
            id = 0;
        }
        else if (id >= detail.frames)
        {
            id = detail.frames - 1;
        }

        detail.gotoAndStop(id);
        detail.transform.localScale = Global.HELP_SCALE;
        // HELP_ICON_FRAME must have an entry for every detail frame.
        icon.gotoAndStop(Global.HELP_ICON_FRAME[id]);
        title.gotoAndStop(id);
        base.Show();
        mouseDown = false;
        showTime = 0f;
        
        Vector3 scale = icon.transform.localScale;
        tf.localScale = Vector3.zero;
        CommonUtil.SetActiveSelf(icon.gameObject, false);
        // The panel scales up first and the icon afterwards; enabled turns on only at the end, so
        // Update cannot close the popup while the animation is still running.
        tf.scaleTo(0.5f, Vector3.one).setOnCompleteHandler((c) =>
            {
                icon.transform.localScale = Vector3.zero;
                CommonUtil.SetActiveSelf(icon.gameObject, true);
                icon.transform.scaleTo(0.3f, scale).setOnCompleteHandler((d) =>
                    {
                        enabled = true;
                    });
            });
    }

    public override void Hide()
    {
        mouseDown = false;
        showTime = 0f;
        if (!firstHide && Game.instance != null)
        {
            Game.instance.resume(false);
        }

        // Help 14 is the time-over help, and shooting is turned back on when it closes.
        if (CommonUtil.GetActive(gameObject) && curHelpId == 14)
        {
            //防止打开timeOver的帮助时出现能开枪的情况
            PlayerCar.instance.updateCanShoot(true);
        }
        curHelpId = -1;
        base.Hide();
    }

    /// <summary>
    /// Closes the popup on a full click (press then release), on Escape, or after more than 5
    /// seconds. A press, a release or a key counts for one frame, so they are read each frame.
    /// </summary>
    void Update()
    {
        if (mouseDown)
        {
            if (Input.GetMouseButtonUp(0))
            {
                Hide();
                return;
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                mouseDown = true;
            }
        }
        if (showTime > 5f)
        {
            Hide();
            return;
        }
        showTime += Time.deltaTime;
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Hide();
            return;
        }
    }
}
