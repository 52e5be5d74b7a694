/*
 * Runs the in-game pause popup and the volume sliders inside it. Show pauses the game, looks up
 * its widgets on first use and syncs the level labels, control-mode icons and volume bars from
 * LocalDB. While enabled, FixedUpdate animates whichever control icon is active. OnClick routes
 * button presses by the hit object's name, and Hide resumes the game only under the same
 * conditions Show paused it. Each Bar pushes its slider value to SoundManager and switches its
 * frame at zero volume.
 */
using UnityEngine;
using System;
using NorvaDex.Utils;
using NorvaDex.Patterns;

public class PauseDlg : BasePopupUI
{
    private UISpriteAnimation bigLevel;
    private AnimNum subLevel;
    private Bar musicBar;
    private Bar soundBar;

    private UISpriteAnimation slipBtn;
    private UISpriteAnimation gravityBtn;
    /// <summary>
    /// Rest rotation of the gravity icon, captured on the first Show and restored whenever slip
    /// mode is active.
    /// </summary>
    private Vector3 gravityOriginAngle = Vector3.zero;
    /// <summary>
    /// Degrees added to the icon's z rotation per fixed step; the sign flips at the swing limits.
    /// </summary>
    private float angleDis = 1.0f;

    private Transform finger;
    /// <summary>
    /// Units the finger moves per fixed step along x; the sign flips at the travel limits.
    /// </summary>
    private float moveDis = 0.8f;
    private Vector3 fingerOriginPos = Vector3.zero;

    /// <summary>
    /// Relies on Show having looked up finger and gravityBtn before the component is enabled.
    /// </summary>
    void FixedUpdate()
    {
        if (LocalDB.useGravitySensor)
        {
            finger.localPosition = fingerOriginPos;

            Vector3 euler = gravityBtn.transform.localEulerAngles;
            // Signed shortest difference from z to 0, so z = 31 gives -31 and z = 350 gives 10;
            // this keeps the ±30 test working across the 0/360 wrap.
            float angle = Mathf.DeltaAngle(euler.z, 0);
            if (angle > 30 || angle < -30)
            {
                // Reversing at ±30 with a 1 degree step makes the icon rock between roughly -31
                // and 31 degrees.
                angleDis = -angleDis;
            }
            euler.z += angleDis ;
            gravityBtn.transform.localEulerAngles = euler;
        }
        else
        {
            gravityBtn.transform.localEulerAngles = gravityOriginAngle;

            Vector3 pos = finger.localPosition;
            // The finger sweeps between about x = -10 and x = 30 at 0.8 units per step, turning
            // back once it passes either bound.
            if (pos.x > 30 || pos.x < -10)
            {
                moveDis = -moveDis;
            }
            pos.x += moveDis;
            finger.localPosition = pos;
        }
    }

    public override void Show()
    {
        // Does nothing if the popup is already open or the car is dying, so the game is never
        // paused twice.
        if (CommonUtil.GetActive(gameObject) || PlayerCar.dying) return;

        if (Game.instance != null)
        {
            // While the camera intro is still running, the popup stays closed and the game is not
            // paused.
            if (!Game.camComplete) return;
            Game.instance.pause();
        }

        Transform trans = this.transform;
        // Widgets are looked up once; bigLevel stays null until this first lookup.
        if (bigLevel == null)
        {
            bigLevel = trans.Find("BigLevel").GetComponent<UISpriteAnimation>(); bigLevel.RebuildSpriteList();
            subLevel = trans.Find("SubLevel").GetComponent<AnimNum>();
            musicBar = new Bar("music", trans.Find("MusicBar"));
            soundBar = new Bar("sound", trans.Find("SoundBar"));

            Transform slip = trans.Find("Slip");
            slipBtn = slip.Find("Icon").GetComponent<UISpriteAnimation>(); slipBtn.RebuildSpriteList();
            finger = slip.Find("Finger");
            fingerOriginPos = finger.localPosition;
            gravityBtn = trans.Find("Gravity").Find("Icon").GetComponent<UISpriteAnimation>(); gravityBtn.RebuildSpriteList();
            gravityOriginAngle = gravityBtn.transform.localEulerAngles;
        }

        bigLevel.gotoAndStop(SelectLevel.curBigLevel);
        // The sub-level index is zero-based, so index 0 is shown as 1.
        subLevel.setNum(SelectLevel.curSubLevel + 1);
        // The two control icons are always given opposite frames, so one of them marks the current
        // mode.
        if (LocalDB.useGravitySensor)
        {
            slipBtn.gotoAndStop(1);
            gravityBtn.gotoAndStop(0);
        }
        else
        {
            slipBtn.gotoAndStop(0);
            gravityBtn.gotoAndStop(1);
        }
        musicBar.updateValue(LocalDB.musicVolume);
        soundBar.updateValue(LocalDB.soundVolume);

        base.Show();

        Vector3 scale = trans.localScale;
        // Starts at 30% of the current scale and bounces back to full size over 0.4 seconds.
        trans.localScale = scale * 0.3f;
        Go.to(trans, 0.4f, new GoTweenConfig().scale(scale).setEaseType(GoEaseType.BounceOut));

        // Turns on FixedUpdate so the mode icons animate while the popup is open.
        enabled = true;
    }

    public void OnClick()
    {
        SoundManager.PlaySound((int)Global.GAME_SOUND.Click);

        // The button is identified by the name of the last object the UI camera hit.
        string name = UICamera.lastHit.transform.name;

        switch (name)
        {
            case "Menu":
                Hide();
                Facade.Instance.SendNotification(Notifications.SHOW_SELECT_LEVEL); // select level scene
                break;
            case "Restart":
                Hide();
                // For big level 2 and sub level 0 this gives "2_0", and ENTER_GAME receives "lv2".
                LevelItem.clickedItemName = SelectLevel.curBigLevel + "_" + SelectLevel.curSubLevel;
                Facade.Instance.SendNotification(Notifications.ENTER_GAME, "lv" + SelectLevel.curBigLevel); // game show
                break;
            case "Resume":
                Hide();
                break;
            // Goes through showGiftDlg, which uses the base Hide, so the game stays paused while
            // the gift dialog is open.
            case "GiftBox":
                showGiftDlg();
                break;
            // Slip and Gravity both toggle the current mode rather than forcing one; the icons and
            // the stored setting change together.
            case "Slip":
                if (LocalDB.useGravitySensor)
                {
                    slipBtn.gotoAndStop(0);
                    gravityBtn.gotoAndStop(1);
                    LocalDB.updateUseGravity(false);                   
                }
                else
                {
                    slipBtn.gotoAndStop(1);
                    gravityBtn.gotoAndStop(0);
                    LocalDB.updateUseGravity(true); 
                }
                break;
            case "Gravity":
                if (!LocalDB.useGravitySensor)
                {
                    slipBtn.gotoAndStop(1);
                    gravityBtn.gotoAndStop(0);
                    LocalDB.updateUseGravity(true); 
                }
                else 
                {
                    slipBtn.gotoAndStop(0);
                    gravityBtn.gotoAndStop(1);
                    LocalDB.updateUseGravity(false); 
                }
                break;
        }
    }

    public override void Hide()
    {
        // Resumes only when the popup was actually open, firstHide is not set, and a game exists
        // whose camera intro is done.
        if (CommonUtil.GetActive(gameObject) && !firstHide && null != Game.instance && Game.camComplete)
        {
            Game.instance.resume();
        }
        base.Hide();
    }

    private void showGiftDlg()
    {
        base.Hide();
        Facade.Instance.SendNotification(Notifications.SHOW_GIFT_DLG);
    }
}

/// <summary>
/// Wraps one volume slider; the channel string "sound" selects sound volume and any other string
/// selects music.
/// </summary>
public class Bar
{
    private static int SOUND = 0;
    private static int MUSIC = 1;

    private UISlider bar;
    private UISpriteAnimation slider;
    private int channel = SOUND;
    /// <summary>
    /// Starts at -1 so the first updateValue call with a value of 0 or more is never treated as
    /// unchanged.
    /// </summary>
    private float oldValue = -1;

    public Bar(string channel, Transform trans)
    {            
        bar = trans.GetComponent<UISlider>();
        slider = trans.Find("Slider").GetComponent<UISpriteAnimation>(); slider.RebuildSpriteList();
        slider.gotoAndStop(1);
        if (channel.Equals("sound"))
        {
            this.channel = SOUND;
            bar.sliderValue = LocalDB.soundVolume;
        }
        else
        {
            this.channel = MUSIC;
            bar.sliderValue = LocalDB.musicVolume;
        }
        // Slider drags call updateValue directly, so SoundManager receives each change.
        bar.onValueChange = updateValue;
    }

    public void updateValue(float value)
    {
        // The duplicate check runs before clamping, so a negative input is compared as given and
        // then stored as 0.
        if (Mathf.Approximately(oldValue, value)) return;
        if (value < 0) value = 0;
        oldValue = value;
        if (channel == SOUND)
        {
            SoundManager.SetSoundVolume(value);
        }
        else
        {
            SoundManager.SetMusicVolume(value);
        }
        updateSign(value);
    }

    private void updateSign(float value)
    {
        // Frame 0 marks zero volume; any positive volume shows frame 1.
        if (Mathf.Approximately(value, 0))
        {
            slider.gotoAndStop(0);
        }
        else
        {
            slider.gotoAndStop(1);
        }
    }

}
