/*
 * Runs the settings popup: music and sound bars plus a choice between two control modes, Slip and
 * Gravity, kept in LocalDB.useGravitySensor. Show caches its parts on first use, shrinks the
 * dialog to 30% with the full scale as the bounce target, then sets both mode icons and the bars
 * from LocalDB. FixedUpdate animates the hint for the mode in use, and a tap outside the dialog,
 * Escape or Home hides it.
 */
using UnityEngine;

public class SettingDlg : BasePopupUI
{
    private Transform trans;
    private Bounds bounds;
    private Bar musicBar;
    private Bar soundBar;
    private UISpriteAnimation slipBtn;
    private UISpriteAnimation gravityBtn;
    private Transform finger;
    private Vector3 gravityOriginAngle;
    /// <summary>
    /// Degrees per step for the gravity icon's rocking; the sign flips past ±30.
    /// </summary>
    private float angleDis;
    /// <summary>
    /// Step in x for the finger hint; the sign flips outside -10 to 30.
    /// </summary>
    private float moveDis;
    private Vector3 fingerOriginPos;

    public SettingDlg()
    {
        this.gravityOriginAngle = Vector3.zero;
        this.angleDis = 1f;
        this.moveDis = 0.8f;
        this.fingerOriginPos = Vector3.zero;
    }

    // A tap or a key counts for one frame, so they are read each frame.
    private void Update()
    {
        // bounds is the collider's world box from the first Show, so it does not follow later
        // moves or scaling of the dialog.
        if (Input.GetMouseButtonDown(0))
        {
            // 点击空白隐藏
            if (!this.bounds.IntersectRay(UICamera.mainCamera.ScreenPointToRay(Input.mousePosition)))
            {
                this.Hide();
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Home))
        {
            this.Hide();
        }
    }

    private void FixedUpdate()
    {
        if (LocalDB.useGravitySensor)
        {
            this.finger.localPosition = this.fingerOriginPos;
            Vector3 localEulerAngles = this.gravityBtn.transform.localEulerAngles;
            // DeltaAngle gives the signed gap from z to 0 in -180 to 180, so z 350 reads as 10 and
            // the ±30 test works across the wrap.
            float angle = Mathf.DeltaAngle(localEulerAngles.z, 0f);
            if (angle > 30f || angle < -30f)
            {
                // The turn happens only after the limit is passed, so the icon reaches about 31
                // degrees before heading back.
                this.angleDis = -this.angleDis;
            }
            localEulerAngles.z += this.angleDis;
            this.gravityBtn.transform.localEulerAngles = localEulerAngles;
            return;
        }

        this.gravityBtn.transform.localEulerAngles = this.gravityOriginAngle;
        Vector3 localPosition = this.finger.localPosition;
        // The limits are fixed x values, not offsets from fingerOriginPos, which is restored only
        // in gravity mode.
        if (localPosition.x > 30f || localPosition.x < -10f)
        {
            this.moveDis = -this.moveDis;
        }
        localPosition.x += this.moveDis;
        this.finger.localPosition = localPosition;
    }

    public override void Show()
    {
        base.Show();
        if (this.trans == null)
        {
            this.trans = base.transform;
            // Unity reports empty bounds for a disabled collider, so it is switched on just long
            // enough to read them.
            base.collider.enabled = true;
            this.bounds = base.collider.bounds;
            this.musicBar = new Bar("music", this.trans.Find("MusicBar"));
            this.soundBar = new Bar("sound", this.trans.Find("SoundBar"));
            base.collider.enabled = false;
            Transform parent = this.trans.Find("Slip");
            this.slipBtn = parent.Find("Icon").GetComponent<UISpriteAnimation>();
            this.slipBtn.RebuildSpriteList();
            this.finger = parent.Find("Finger");
            this.fingerOriginPos = this.finger.localPosition;
            this.gravityBtn = this.trans.Find("Gravity").Find("Icon").GetComponent<UISpriteAnimation>();
            this.gravityBtn.RebuildSpriteList();
            this.gravityOriginAngle = this.gravityBtn.transform.localEulerAngles;
        }
        // The full scale is kept before the shrink, because it is the target in the bounce config.
        Vector3 localScale = this.trans.localScale;
        this.trans.localScale = localScale * 0.3f;
        Go.to(this.trans, 0.4f, new GoTweenConfig().scale(localScale, false).setEaseType(GoEaseType.BounceOut));
        if (LocalDB.useGravitySensor)
        {
            this.slipBtn.gotoAndStop(1);
            this.gravityBtn.gotoAndStop(0);
        }
        else
        {
            this.slipBtn.gotoAndStop(0);
            this.gravityBtn.gotoAndStop(1);
        }
        this.musicBar.updateValue(LocalDB.musicVolume);
        this.soundBar.updateValue(LocalDB.soundVolume);
        base.enabled = true;
    }

    public void OnClick()
    {
        SoundManager.PlaySound((int)Global.MAIN_MENU_SOUND.Click);
        string name = UICamera.lastHit.transform.name;
        switch (name)
        {
            // Both icons flip the current mode, so tapping the icon of the mode already in use
            // also switches away from it.
            case "Slip":
                if (LocalDB.useGravitySensor)
                {
                    this.slipBtn.gotoAndStop(0);
                    this.gravityBtn.gotoAndStop(1);
                    LocalDB.updateUseGravity(false);
                }
                else
                {
                    this.slipBtn.gotoAndStop(1);
                    this.gravityBtn.gotoAndStop(0);
                    LocalDB.updateUseGravity(true);
                }
                break;

            case "Gravity":
                if (!LocalDB.useGravitySensor)
                {
                    this.slipBtn.gotoAndStop(1);
                    this.gravityBtn.gotoAndStop(0);
                    LocalDB.updateUseGravity(true);
                    return;
                }
                this.slipBtn.gotoAndStop(0);
                this.gravityBtn.gotoAndStop(1);
                LocalDB.updateUseGravity(false);
                break;
        }
    }
}
