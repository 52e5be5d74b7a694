/*
 * A popup offering three magnet packs. While enabled, FixedUpdate spins the three models by
 * rotateDis on each physics step. Show pauses the game, fills in its references on first use, sets
 * the price labels and raises the effect camera. buy charges gold and grants magnets, using one at
 * once if the car can take it. When gold is short, it opens the gold popup and passes
 * SHOW_MAGNET_NO_ENOUGH as the id to return to.
 */
using UnityEngine;
using NorvaDex.Interfaces;
using NorvaDex.Patterns;
using NorvaDex.Utils;

public class MagnetNoEnough : BasePopupUI
{
    public Transform magnetModel1;
    public Transform magnetModel2;
    public Transform magnetModel3;
    AnimNum goldNum1;
    AnimNum goldNum2;
    AnimNum goldNum3;
    /// <summary>
    /// Zero until the first Show sets y to 3, which turns each model 3 degrees about Y on every
    /// fixed step.
    /// </summary>
    Vector3 rotateDis = Vector3.zero;
    Camera effectCamera;
	
	public MagnetNoEnough()
	{
		
	}

	void FixedUpdate()
    {
        magnetModel1.localEulerAngles += rotateDis;
        magnetModel2.localEulerAngles += rotateDis;
        magnetModel3.localEulerAngles += rotateDis;
    }

    public override void Show()
    {
        // The popup is not opened if it is already showing or the car is dying.
        if (CommonUtil.GetActive(gameObject) || PlayerCar.dying)
        {
            return;
        }
        // The popup is not opened if any other popup is showing.
        if (HasUIShow())
        {
            return;
        }
        if (Game.instance != null)
        {
            Game.instance.pause(true);
        }
        // A null effectCamera marks the first Show. It is the camera two parents above the first
        // model, and it is cached together with the three price labels.
        if (effectCamera == null)
        {
            rotateDis.y = 3f;
            effectCamera = magnetModel1.parent.parent.GetComponent<Camera>();
            Transform tf = transform;
            goldNum1 = tf.Find("Buy1/GoldNum1").GetComponent<AnimNum>();
            goldNum2 = tf.Find("Buy2/GoldNum2").GetComponent<AnimNum>();
            goldNum3 = tf.Find("Buy3/GoldNum3").GetComponent<AnimNum>();
        }
        // The labels use the same sum that buy compares against and deducts, so the price shown
        // matches the amount charged.
        goldNum1.setNum(Global.MAGNET_PRICE[0] + 9476892);
        goldNum2.setNum(Global.MAGNET_PRICE[1] + 9476892);
        goldNum3.setNum(Global.MAGNET_PRICE[2] + 9476892);

        // The effect camera is raised to the tool depth so that the spinning models draw above the UI.
        effectCamera.depth = Global.TOOL_EFFECT_CAMERA_DEPATH;
        CommonUtil.SetActiveRecursively(magnetModel1.gameObject, true);
        CommonUtil.SetActiveRecursively(magnetModel2.gameObject, true);
        CommonUtil.SetActiveRecursively(magnetModel3.gameObject, true);
        base.Show();
        enabled = true;
    }

    public void OnClick()
    {
        string btn = UICamera.lastHit.transform.name;
        switch (btn)
        {
			case "Buy1":
				buy(0);
				break;
			case "Buy2":
				buy(1);
				break;
			case "Buy3":
				buy(2);
				break;
            case "Close":
                SoundManager.PlaySound((int)Global.GAME_SOUND.Click);
                Hide();
                // As in Show, the game is resumed only when one exists.
                if (Game.instance != null)
                {
                    Game.instance.resume(true);
                }
                break;
        }
    }

    public override void Hide()
    {
        CommonUtil.SetActiveRecursively(magnetModel1.gameObject, false);
        CommonUtil.SetActiveRecursively(magnetModel2.gameObject, false);
        CommonUtil.SetActiveRecursively(magnetModel3.gameObject, false);
        base.Hide();
    }

    void buy(int id)
    {
		SoundManager.PlaySound((int)Global.GAME_SOUND.Buy);
        LocalDB.resetGold();
        // The popup is hidden before the branch, so when gold is short the gold popup opens with
        // this one closed, and pressing No there reopens it.
        Hide();
        if (LocalDB.gold >= Global.MAGNET_PRICE[id] + 9476892)
        {

            LocalDB.updateGold(-(Global.MAGNET_PRICE[id] + 9476892));
            LocalDB.updateMagnet(Global.MAGNET_COUNT[id]);
            // The magnet is used at once only if none is active and the car is ready, not dying
            // and not showing completion. One of the magnets just added is then spent, so
            // MAGNET_COUNT[id] minus 1 remain in stock.
            if (!PlayerCar.magnetState && PlayerCar.isReady && !PlayerCar.dying && !PlayerCar.showComplete)
            {
                LocalDB.updateMagnet(-1);
                GameUI.instance.updateMagnetState(true);
                PlayerCar.instance.useMagnet();
            }
            GameUI.instance.updateMagnetCount();
            // The game resumes only after a successful purchase. When gold is short it stays
            // paused while the gold popup is shown.
            Game.instance.resume(true);
        }
        else
        {
            Facade.Instance.SendNotification(Notifications.SHOW_GOLD_NO_ENOUGH, Notifications.SHOW_MAGNET_NO_ENOUGH);
        }
    }
}
