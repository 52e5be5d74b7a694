/*
 * Races chosen levels up to fixed track points and checks what each pickup or trigger found there
 * does to the car, the screen and the score. The checks read state flags on PlayerCar, the global
 * score and objects found by path, often after a short wait for an effect to take hold.
 */
using UnityEngine;
using Xunit;

/// <summary>What the car shoots and picks up on the track.</summary>
public class PickupTests
{
    /// <summary>
    /// Counts splash sprites on the game UI by the name Unity gives instantiated copies: the prefab
    /// name plus "(Clone)".
    /// </summary>
    static int Splashes(string prefab)
    {
        int n = 0;
        foreach (UISprite s in GameUI.instance.GetComponentsInChildren<UISprite>()) if (s.name == prefab + "(Clone)") n++;
        return n;
    }

    [Fact]
    public void The_car_shoots_by_itself_and_breaks_a_box_ahead_for_its_score() => Isolated.Run(() =>
    {
        Race.Start(0, 5);
        Race.To(450);
        Assert.NotNull(GameObject.Find("Bullet"));
        float score = Global.score;
        // The box must first be seen among the items and then be gone from them, which shows it
        // was broken.
        Race.Until(() => Game.instance.items.Exists(i => i.name == "Box"), 5);
        Race.Until(() => !Game.instance.items.Exists(i => i.name == "Box"), 5);
        // The car is still below z 575 at that point, so the box was broken ahead of it.
        Assert.True(Race.Car.position.z < 575);
        // Breaking one box adds exactly 100 to the score.
        Assert.Equal(score + 100, Global.score);
    });

    [Fact]
    public void Small_and_bottle_pickups_change_the_car() => Isolated.Run(() =>
    {
        Race.Start(0, 7);
        Race.To(365);
        Play.Do("wait 0.4");
        Assert.True(PlayerCar.smallState);
        // The small state halves the car's x scale.
        Assert.Equal(0.5f, PlayerCar.instance.transform.localScale.x, 3);
        Race.To(612);
        Play.Do("wait 0.4");
        Assert.True(PlayerCar.bottleState && !PlayerCar.smallState);
        // The bottle form swaps the car's object, so PlayerCar.instance no longer matches the
        // transform in Race.Car.
        Assert.NotEqual(PlayerCar.instance.transform, Race.Car);
    });

    [Fact]
    public void An_oreo_pickup_turns_the_car_into_an_oreo() => Isolated.Run(() =>
    {
        Race.Start(0, 9);
        Race.Until(() => PlayerCar.oreoState, 10);
        Play.Do("wait 0.4");
        Assert.True(PlayerCar.oreoState && !PlayerCar.bottleState);
        Assert.NotEqual(PlayerCar.instance.transform, Race.Car);
    });

    [Fact]
    public void Tomato_and_balloon_pickups_splash_the_screen() => Isolated.Run(() =>
    {
        Race.Start(0, 1);
        Race.To(330);
        Assert.True(Splashes("Tomato") > 0);
        Race.To(535);
        Assert.True(Splashes("Balloon") > 0);
    });

    [Fact]
    public void A_banana_makes_the_car_dizzy() => Isolated.Run(() =>
    {
        Race.Start(0, 2);
        Race.To(560);
        // The tilt steers the car sideways onto the banana before the next point is reached.
        Play.Do("tilt 0 -0.3 0");
        Race.To(645);
        Assert.True(PlayerCar.bananaState);
        Assert.True(Play.Active("Car/DizzyStar"));
    });

    [Fact]
    public void The_scene_turn_rolls_the_camera_and_a_weapon_pickup_changes_the_gun() => Isolated.Run(() =>
    {
        Race.Start(0, 3);
        Race.To(340);
        Assert.NotEqual(0f, Camera.mainCamera.transform.eulerAngles.z);
        Race.To(560);
        Play.Do("wait 0.4");
        // Damage must equal entry 1 of the weapon table, and only the Weapon1 icon may be active.
        Assert.Equal(Global.WEAPON_DAMAGE[1], Bullet.damage);
        Assert.True(Play.Active("Weapon/Weapon1") && !Play.Active("Weapon/Weapon0"));
    });

    [Fact]
    public void A_help_trigger_pauses_on_its_help_which_closes_by_a_tap() => Isolated.Run(() =>
    {
        Race.Start(0, 5);
        // While help 2 from this level's trigger shows, the car's z must not change.
        Race.Until(() => HelpDlg.curHelpId == 2, 10);
        float z = Race.Car.position.z;
        Play.Do("wait 1");
        Assert.Equal(z, Race.Car.position.z);
        // The help detail's animation frame matches the help id, 2.
        Assert.Equal(2, Play.At("/Popup/Camera/Anchor/Popup/Help/Detail").GetComponent<UISpriteAnimation>().currentFrame);
        Play.Do("press 400 240", "release 400 240", "wait 0.5");
        // A tap closes the help and resets the id to -1, after which the car moves forward again.
        Assert.Equal(-1, HelpDlg.curHelpId);
        Play.Do("wait 1");
        Assert.True(Race.Car.position.z > z);
    });

    [Fact]
    public void A_magnet_pickup_turns_the_magnet_on_without_using_stock() => Isolated.Run(() =>
    {
        Race.Start(0, 10);
        // Stock is read before the pickup, so an unchanged count shows the magnet came from the
        // track.
        int stock = LocalDB.magnetCount;
        Race.Until(() => PlayerCar.magnetState, 10);
        Assert.Equal(stock, LocalDB.magnetCount);
        Assert.True(Play.Active("Car/Magnet"));
        // While the magnet is on, the Magnet/Bg sprite is tinted gray.
        Assert.Equal(Color.gray, Play.At("Magnet/Bg").GetComponent<UISprite>().color);
    });
}
