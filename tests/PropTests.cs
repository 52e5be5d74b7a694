/*
 * Drives the in-race magnet and shield buttons and their out-of-stock shops through scripted
 * clicks and waits, then checks gold, stock counts and which dialogs are active. Each test runs
 * inside Isolated.Run. Most tests first reset the save with LocalDB.Init and empty one stock, so
 * that the button opens its shop instead of using an item. Purchases go either through gold or
 * through the billing bridge. Paid gold packs are shown by sending a success message to
 * TaltetixListener, as the native side would.
 */
using UnityEngine;
using Xunit;

/// <summary>The magnet and shield buttons, their shops, and the first level's forced help.</summary>
public class PropTests
{
    [Fact]
    public void With_no_magnets_left_the_magnet_shop_opens_and_sells_for_gold() => Isolated.Run(() =>
    {
        LocalDB.Init();
        // Taking one from the single magnet Init leaves empties the stock, so the button must open
        // the shop.
        LocalDB.updateMagnet(-1);
        LocalDB.gold = 8000;
        Race.Start(0, 1);
        Play.Do("click Magnet", "wait 1");
        Assert.True(Play.Active("MagnetNoEnough"));
        // The shop pauses the race: the Game component is switched off while the dialog is open.
        Assert.True(Game.instance.enabled == false);
        Play.Do("click Buy2", "wait 1");
        // Buy2 costs 7000 here, going from 8000 to 1000 gold.
        Assert.Equal(1000, LocalDB.gold);
        Assert.Equal(4, LocalDB.magnetCount);
        // The bought magnet is switched on at once, and the shop closes without a further click.
        Assert.True(PlayerCar.magnetState);
        Assert.False(Play.Active("MagnetNoEnough"));
    });

    [Fact]
    public void The_shield_shop_sends_a_short_purse_to_gold_not_enough_and_Close_resumes() => Isolated.Run(() =>
    {
        LocalDB.Init();
        LocalDB.updateShield(-1);
        Race.Start(0, 1);
        Play.Do("click Shield", "wait 1");
        Assert.True(Play.Active("ShieldNoEnough"));
        // The 300 gold Init leaves is too little for Buy1, so a second dialog is stacked over the
        // shop.
        Play.Do("click Buy1", "wait 1");
        Assert.True(Play.Active("GoldNoEnough"));
        // No only closes the gold dialog and leaves the shield shop open beneath it.
        Play.Do("click No", "wait 1");
        Assert.True(Play.Active("ShieldNoEnough"));
        float z = Race.Car.position.z;
        Play.Do("click Close", "wait 1");
        Assert.True(Race.Car.position.z > z);
        float tilt = Camera.mainCamera.transform.eulerAngles.x;
        // Opening and closing the shop in the same step must leave the camera tilt unchanged to
        // one decimal, and the race must go on moving.
        Play.Do("click Shield", "click Close", "wait 2");
        Assert.Equal(tilt, Camera.mainCamera.transform.eulerAngles.x, 1);
        Assert.True(Race.Car.position.z > z + 10);
    });

    [Fact]
    public void The_first_level_forces_the_magnet_then_the_shield_help_once() => Isolated.Run(() =>
    {
        Play.Start("lv0");
        // The race waits for the forced magnet help, allowing up to 20 seconds.
        Race.Until(() => HelpDlg.curHelpId == Global.MAGNET_HELP_ID, 20);
        float z = Race.Car.position.z;
        Play.Do("wait 1");
        // While the help is up the car stays still.
        Assert.Equal(z, Race.Car.position.z);
        int stock = LocalDB.magnetCount;
        Play.Do("click Magnet", "wait 0.5");
        Assert.True(PlayerCar.magnetState);
        // The forced use is free: the stock is unchanged while the magnet runs.
        Assert.Equal(stock, LocalDB.magnetCount);
        Assert.True(Race.Car.position.z > z);
        Race.Until(() => HelpDlg.curHelpId == Global.SHIELD_HELP_ID, 20);
        Play.Do("click Shield", "wait 0.5");
        Assert.True(PlayerCar.shieldState);
        // The level must still run to its end after both helps.
        Race.Until(() => PlayerCar.showComplete, 20);
    });

    [Fact]
    public void In_the_race_gold_packs_answer_unpaid_and_a_paid_pack_adds_its_real_gold() => Isolated.Run(() =>
    {
        LocalDB.Init();
        LocalDB.updateShield(-1);
        Race.Start(0, 1);
        Play.Do("click Shield", "wait 1", "click Buy1", "wait 1", "click Yes", "wait 0.5");
        // Buy1 with too little gold leads to billing for pack 2, whose failure is answered with a
        // toast.
        Assert.Contains("[native] DoBilling 2", Play.Log);
        Assert.Contains("[toast] The purchase did not go through.", Play.Log);
        Assert.True(Play.Active("ShieldNoEnough"));
        // An unpaid pack changes nothing, and gold stays at the 300 Init left.
        Assert.Equal(300, LocalDB.gold);
        Play.Do("click Buy1", "wait 1", "click Yes");
        // The id before the colon names the pack, so pack 2 adds 10000 to the 300 already held.
        com.unity3d.player.UnityPlayer.UnitySendMessage("TaltetixListener", "TaltetixPaymentOnSuccess", "2:ok");
        Play.Do("wait 0.5");
        Assert.Equal(10300, LocalDB.gold);
        // The shield shop stays open after the gold arrives.
        Assert.True(Play.Active("ShieldNoEnough"));
    });
}
