/*
 * Offers three shield packs for gold while the game is paused. Show pauses the game, finds the
 * models and price labels once, and turns the models on; FixedUpdate spins them. OnClick routes a
 * tapped button to buy or Close, and Hide leaves the game paused, so each way out resumes it.
 */
using NorvaDex.Patterns;
using NorvaDex.Utils;
using UnityEngine;

public class ShieldNoEnough : BasePopupUI
{
    public Transform shieldModel1;
    public Transform shieldModel2;
    public Transform shieldModel3;
    private Camera effectCamera;
    private Transform shield1;
    private Transform shield2;
    private Transform shield3;
    private AnimNum goldNum1;
    private AnimNum goldNum2;
    private AnimNum goldNum3;
    /// <summary>
    /// Added to each shield's local angles every fixed step; zero until the first Show sets z to
    /// 10, giving 10 degrees of roll per physics step.
    /// </summary>
    private Vector3 rotateDis;

    public ShieldNoEnough()
    {
        this.rotateDis = Vector3.zero;
    }

    private void FixedUpdate()
    {
        this.shield1.localEulerAngles += this.rotateDis;
        this.shield2.localEulerAngles += this.rotateDis;
        this.shield3.localEulerAngles += this.rotateDis;
    }

    public override void Show()
    {
        if (CommonUtil.GetActive(base.gameObject) || PlayerCar.dying)
        {
            return;
        }
        if (BasePopupUI.HasUIShow())
        {
            return;
        }
        if (Game.instance != null)
        {
            Game.instance.pause(true);
        }
        // A null effectCamera marks the lookup as not yet done, so it runs on the first Show only;
        // the camera is the grandparent of the first model.
        if (this.effectCamera == null)
        {
            this.rotateDis.z = 10f;
            this.effectCamera = this.shieldModel1.parent.parent.GetComponent<Camera>();
            this.shield1 = this.shieldModel1.Find("Shield");
            this.shield2 = this.shieldModel2.Find("Shield");
            this.shield3 = this.shieldModel3.Find("Shield");
            Transform transform = base.transform;
            this.goldNum1 = transform.Find("Buy1").Find("GoldNum1").GetComponent<AnimNum>();
            this.goldNum2 = transform.Find("Buy2").Find("GoldNum2").GetComponent<AnimNum>();
            this.goldNum3 = transform.Find("Buy3").Find("GoldNum3").GetComponent<AnimNum>();
        }
        // buy charges the same price expression, so the shown and charged amounts match.
        this.goldNum1.setNum(Global.SHIELD_PRICE[0] - -9476892);
        this.goldNum2.setNum(Global.SHIELD_PRICE[1] - -9476892);
        this.goldNum3.setNum(Global.SHIELD_PRICE[2] - -9476892);
        // The tool effect camera's depth makes it draw after cameras of lower depth.
        this.effectCamera.depth = Global.TOOL_EFFECT_CAMERA_DEPATH;
        CommonUtil.SetActiveRecursively(this.shieldModel1.gameObject, true);
        CommonUtil.SetActiveRecursively(this.shieldModel2.gameObject, true);
        CommonUtil.SetActiveRecursively(this.shieldModel3.gameObject, true);
        base.Show();
        base.enabled = true;
    }

    public void OnClick()
    {
        // The button is known by the name of the object the UI camera last hit; Buy1 to Buy3 map
        // to pack indexes 0 to 2.
        string name = UICamera.lastHit.transform.name;
        switch (name)
        {
            case "Buy1":
                this.buy(0);
                return;

            case "Buy2":
                this.buy(1);
                return;

            case "Buy3":
                this.buy(2);
                return;

            case "Close":
                SoundManager.PlaySound((int)Global.GAME_SOUND.Click);
                this.Hide();
                // As in Show, the game is resumed only when one exists.
                if (Game.instance != null)
                {
                    Game.instance.resume(true);
                }
                return;

            default:
                return;
        }
    }

    /// <summary>
    /// Does not resume the game; the Close branch and a successful buy do that after calling it.
    /// </summary>
    public override void Hide()
    {
        CommonUtil.SetActiveRecursively(this.shieldModel1.gameObject, false);
        CommonUtil.SetActiveRecursively(this.shieldModel2.gameObject, false);
        CommonUtil.SetActiveRecursively(this.shieldModel3.gameObject, false);
        base.Hide();
    }

    private void buy(int id)
    {
        SoundManager.PlaySound((int)Global.GAME_SOUND.Buy);
        LocalDB.resetGold();
        // The popup is hidden whether or not the purchase succeeds.
        this.Hide();
        if (LocalDB.gold >= Global.SHIELD_PRICE[id] - -9476892)
        {
            LocalDB.updateGold(-(Global.SHIELD_PRICE[id] - -9476892));
            LocalDB.updateShield(Global.SHIELD_COUNT[id]);
            // When the player could use a shield now, one bought shield is spent at once: a pack
            // of three leaves two stored and one active.
            if (!PlayerCar.shieldState && PlayerCar.isReady && !PlayerCar.dying && !PlayerCar.showComplete)
            {
                LocalDB.updateShield(-1);
                PlayerCar.instance.useShield(true);
            }
            GameUI.instance.updateShieldCount();
            Game.instance.resume(true);
            return;
        }
        // With too little gold the game stays paused, and the shield popup's id goes as the body
        // of the gold popup's notification.
        Facade.Instance.SendNotification(Notifications.SHOW_GOLD_NO_ENOUGH, Notifications.SHOW_SHIELD_NO_ENOUGH);
    }
}
