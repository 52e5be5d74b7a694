/*
 * Drives the shop scene, the slot machine dialog and the payment screen, and checks gold, unlocks,
 * stock and saved preferences. Prices are read from the AnimNum counters and from how LocalDB.gold
 * changes. Purchases beyond the gold held go to billing, which answers unpaid, while a success
 * message sent to TaltetixListener credits a pack. One test runs Program.Main on scripted console
 * input to show that preferences are written when the input ends.
 */
using UnityEngine;
using Xunit;

/// <summary>The shop, the slot machine, the payment screen and the secret car offer.</summary>
public class ShopTests
{
    /// <summary>
    /// Reads the current value of the AnimNum counter at a path.
    /// </summary>
    static int Number(string path) { return Play.At(path).GetComponent<AnimNum>().curNum(); }

    [Fact]
    public void Tabs_switch_the_content_and_the_arrows_browse_at_most_once_in_0_7_s() => Isolated.Run(() =>
    {
        Play.Start("Shop");
        Play.Do("wait 2", "click WeaponBtn", "wait 0.5");
        Assert.True(Play.Active("WeaponContent") && !Play.Active("CarContent"));
        Play.Do("click BankBtn", "wait 0.5");
        Assert.True(Play.Active("BankContent") && !Play.Active("WeaponContent"));
        Play.Do("click PropBtn", "wait 0.5");
        Assert.True(Play.Active("PropContent") && !Play.Active("BankContent"));
        // Two RightSign clicks with no wait between them turn only once, to the 10000 car, and a
        // third click after 1 s reaches the 20000 car.
        Play.Do("click CarBtn", "wait 1", "click RightSign", "click RightSign", "wait 1");
        Assert.Equal(10000, Number("CarGoldBuy/GoldNum"));
        Play.Do("click RightSign", "wait 1");
        Assert.Equal(20000, Number("CarGoldBuy/GoldNum"));
    });

    [Fact]
    public void A_car_bought_with_gold_is_unlocked_selected_and_paid_for() => Isolated.Run(() =>
    {
        LocalDB.Init();
        LocalDB.gold = 12000;
        Play.Start("Shop");
        Play.Do("wait 2", "click RightSign", "wait 1", "click CarGoldBuy", "wait 0.5");
        // Car 1 costs 10000 of the 12000, leaving 2000, and is selected at once.
        Assert.Equal(2000, LocalDB.gold);
        Assert.Equal(2000, Number("TotalGold/GoldNum"));
        Assert.True(LocalDB.carUnlocked[1]);
        Assert.Equal(1, LocalDB.curCarIdx);
        Assert.False(Play.Active("CarGoldBuy") || Play.Active("CenterSign/Lock"));
        // Turning back to car 0 and selecting it switches the current car, and Back saves it to
        // the preferences file.
        Play.Do("wait 1", "click LeftSign", "wait 1", "click CarSelect");
        Assert.Equal(0, LocalDB.curCarIdx);
        Play.Do("click Back", "wait 2");
        Assert.Contains("currentCar=i:0", System.IO.File.ReadAllText(PlayerPrefs.File));
    });

    [Fact]
    public void The_shop_opened_with_the_secret_car_owned_browses_all_six_cars() => Isolated.Run(() =>
    {
        LocalDB.Init();
        LocalDB.updateSecretCar(true);
        Play.Start("Shop");
        // With the secret car owned, LeftSign from car 0 wraps to frame 5, which is already owned
        // and selected.
        Play.Do("wait 2", "click LeftSign", "wait 1");
        UISpriteAnimation car = Play.At("Skill1/Detail").GetComponent<UISpriteAnimation>();
        Assert.Equal(5, car.currentFrame);
        Assert.True(Play.Active("CenterSign/SelectSign") && !Play.Active("CarGoldBuy"));
        // Five turns right reach frame 4 and a sixth wraps back to 5, so all six cars are in the
        // ring.
        for (int i = 0; i < 5; i++) Play.Do("click RightSign", "wait 1");
        Assert.Equal(4, car.currentFrame);
        Play.Do("click RightSign", "wait 1");
        Assert.Equal(5, car.currentFrame);
    });

    [Fact]
    public void A_car_beyond_the_gold_asks_the_billing_which_answers_unpaid() => Isolated.Run(() =>
    {
        Play.Start("Shop");
        Play.Do("wait 2", "click RightSign", "wait 1", "click CarGoldBuy", "wait 0.2");
        // The 300 gold held by default is short of 10000, so pack 6 is billed, and its failure
        // leaves the car locked and paymentBuying cleared.
        Assert.Contains("[native] DoBilling 6", Play.Log);
        Assert.Contains("[toast] The purchase did not go through.", Play.Log);
        Assert.False(LocalDB.carUnlocked[1]);
        Assert.False(Shop.paymentBuying);
    });

    [Fact]
    public void A_purchase_is_saved_when_the_input_ends_and_the_game_quits() => Isolated.Run(() =>
    {
        LocalDB.Init();
        LocalDB.gold = 1500;
        // Output is discarded, and the console input ends after four commands.
        Engine.Output = line => { };
        System.Console.SetIn(new System.IO.StringReader("wait 2\nclick PropBtn\nwait 0.5\nclick MagnetBuy\n"));
        Program.Main(new[] { "Shop" });
        // The one magnet Init leaves plus the one bought gives magnet=i:2 in the saved file.
        Assert.Contains("magnet=i:2", System.IO.File.ReadAllText(PlayerPrefs.File));
    });

    [Fact]
    public void Weapons_are_bought_selected_and_upgraded_by_level_price() => Isolated.Run(() =>
    {
        LocalDB.Init();
        LocalDB.gold = 9000;
        Play.Start("Shop");
        // Weapon 1 costs 8000 of the 9000.
        Play.Do("wait 2", "click WeaponBtn", "wait 1", "click RightSign", "wait 1", "click WeaponGoldBuy", "wait 0.5");
        Assert.True(LocalDB.weaponUnlocked[1]);
        Assert.Equal(1, LocalDB.curWeaponIdx);
        Assert.Equal(1000, LocalDB.gold);
        Assert.Equal(800, Number("UpgradeBtn/GoldNum"));
        // The first upgrade costs 800, leaving 200, and the next costs 1200, more than is left.
        Play.Do("click UpgradeBtn", "wait 0.5");
        Assert.Equal(1, LocalDB.weaponLevel[1]);
        Assert.Equal(200, LocalDB.gold);
        Assert.Equal(1200, Number("UpgradeBtn/GoldNum"));
        Assert.Equal("96", Play.Find("Damage").GetComponent<UILabel>().text);
        Assert.True(Play.Active("UpgradeIcon/Icon1"));
        Play.Do("click UpgradeBtn", "wait 0.5");
        Assert.True(Play.Active("GoldNoEnough"));
        // A failed upgrade leaves the weapon level at 1.
        Assert.Equal(1, LocalDB.weaponLevel[1]);
    });

    [Fact]
    public void Magnets_and_shields_are_bought_with_gold() => Isolated.Run(() =>
    {
        LocalDB.Init();
        LocalDB.gold = 3300;
        Play.Start("Shop");
        Play.Do("wait 2", "click PropBtn", "wait 0.5", "click MagnetBuy", "click ShieldBuy");
        // The magnet and the shield together cost exactly 3300, and each stock goes from 1 to 2.
        Assert.Equal(0, LocalDB.gold);
        Assert.Equal(2, LocalDB.magnetCount);
        Assert.Equal(2, LocalDB.shieldCount);
        Assert.Equal("2", Play.At("Magnet/BagNum").GetComponent<UILabel>().text);
    });

    [Fact]
    public void The_slot_machine_spins_free_once_then_for_300_and_grants_its_prize() => Isolated.Run(() =>
    {
        LocalDB.Init();
        LocalDB.gold = 600;
        Play.Start("Shop");
        // Opening the slot machine costs 300 of the 600.
        Play.Do("wait 2", "click PropBtn", "wait 0.5", "click BoxBuy", "wait 1");
        Assert.Equal(300, LocalDB.gold);
        int wealth = LocalDB.gold + LocalDB.magnetCount + LocalDB.shieldCount;
        Play.Do("click StartGo", "wait 8");
        // The first spin is free, so the gold counter still reads 300, and the prize raises gold
        // or stock.
        Assert.Equal(300, Number("Gold/GoldNum"));
        Assert.True(LocalDB.gold + LocalDB.magnetCount + LocalDB.shieldCount > wealth);
        // Gold is set back to 300 for a paid spin, which must pay out in gold or items.
        LocalDB.gold = 300;
        wealth = LocalDB.magnetCount + LocalDB.shieldCount;
        Play.Do("click StartGo", "wait 8");
        Assert.True(LocalDB.gold > 0 || LocalDB.magnetCount + LocalDB.shieldCount > wealth);
        LocalDB.gold = 0;
        Play.Do("click StartGo", "wait 0.5");
        Assert.True(Play.Active("GoldNoEnough"));
        // Closing the slot machine refreshes the magnet bag label to the new count.
        Play.Do("click No", "wait 0.5", "click CloseBtn", "wait 1");
        Assert.False(SlotDlg.isShow);
        Assert.Equal(LocalDB.magnetCount.ToString(), Play.At("Magnet/BagNum").GetComponent<UILabel>().text);
        Play.Do("click BoxBuy", "wait 0.5");
        // With no gold, BoxBuy also opens the gold dialog.
        Assert.True(Play.Active("GoldNoEnough"));
    });

    [Fact]
    public void The_slot_machine_gift_box_opens_the_gift_offer() => Isolated.Run(() =>
    {
        Play.Start("Shop");
        Play.Do("wait 2", "click PropBtn", "wait 0.5", "click BoxBuy", "wait 1", "click GiftBox", "wait 1");
        Assert.False(SlotDlg.isShow);
        Assert.True(Play.Active("GiftDlg"));
    });

    [Fact]
    public void Gold_not_enough_Yes_goes_to_the_bank_tab() => Isolated.Run(() =>
    {
        Play.Start("Shop");
        // The default 300 gold cannot buy a magnet, and Yes in the gold dialog switches to the
        // bank tab.
        Play.Do("wait 2", "click PropBtn", "wait 0.5", "click MagnetBuy", "wait 0.5", "click Yes", "wait 1");
        Assert.True(Play.Active("BankContent"));
    });

    [Fact]
    public void A_paid_bank_pack_adds_its_gold() => Isolated.Run(() =>
    {
        Play.Start("Shop");
        Play.Do("wait 2");
        // A success for pack 2 adds 10000 to the default 300, with no dialog open.
        com.unity3d.player.UnityPlayer.UnitySendMessage("TaltetixListener", "TaltetixPaymentOnSuccess", "2:ok");
        Play.Do("wait 0.1");
        Assert.Equal(10300, LocalDB.gold);
    });

    [Fact]
    public void Back_returns_to_the_scene_the_shop_came_from() => Isolated.Run(() =>
    {
        Play.Start("SelectLevel");
        // The shop returns to the scene that opened it, here the level select.
        Play.Do("wait 2", "click Shop", "wait 3", "key Escape", "wait 2");
        Assert.Equal("SelectLevel", Application.loadedLevelName);
    });

    [Fact]
    public void The_payment_screen_asks_the_billing_and_on_no_payment_returns_to_the_level_select() => Isolated.Run(() =>
    {
        Play.Start("Payment");
        // Pay is clicked after 6 s and bills pack 2, and with no payment the screen goes to the
        // level select.
        Play.Do("wait 6", "click Pay", "wait 2");
        Assert.Contains("[native] DoBilling 2", Play.Log);
        Assert.Equal("SelectLevel", Application.loadedLevelName);
    });
}
