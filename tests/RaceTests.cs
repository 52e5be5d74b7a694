/*
 * Plays levels through scripted input and checks the race as the player sees it: the countdown,
 * steering, sugar pickup, props, lives and the revive and failed dialogs. Race.Start begins a
 * level directly, and Race.To drives on until the car reaches a track position. Tilt commands
 * steer in gravity mode, while press and move drags steer in slip mode. LoseTheLastLife is shared
 * by the revive tests, so that each one begins at the open revive offer.
 */
using UnityEngine;
using Xunit;

/// <summary>Playing a level.</summary>
public class RaceTests
{
    /// <summary>
    /// Reads the text of the UILabel found at the given scene path.
    /// </summary>
    static string Label(string path) { return Play.At(path).GetComponent<UILabel>().text; }

    [Fact]
    public void The_level_counts_down_then_the_car_drives_and_the_score_and_progress_rise() => Isolated.Run(() =>
    {
        Play.Start("lv0");
        Play.Do("wait 1.5");
        // The countdown label shows 3 after 1.5 s and 2 after a further 1.3 s, and the camera
        // moves between the two.
        Assert.Equal("Ready\n  3", Play.Show("Ready"));
        Vector3 cam = Camera.mainCamera.transform.position;
        Play.Do("wait 1.3");
        Assert.Equal("Ready\n  2", Play.Show("Ready"));
        Assert.NotEqual(cam, Camera.mainCamera.transform.position);
        Race.Until(() => PlayerCar.isReady, 5);
        // A fresh race starts with three life icons.
        Assert.Equal(3, Play.At("Life/Living").childCount);
        float icon = Play.At("Percent/Icon").localPosition.y;
        Race.To(150);
        Assert.True(int.Parse(Label("ScoreNum")) > 0);
        // The progress icon has moved up the bar by position 150.
        Assert.NotEqual(icon, Play.At("Percent/Icon").localPosition.y);
        Assert.Equal("Main Camera", Camera.mainCamera.name);
    });

    [Fact]
    public void A_cube_between_the_car_and_the_camera_fades_until_it_is_out_of_the_way() => Isolated.Run(() =>
    {
        Race.Start(0, 1);
        // The cube gets the Cube layer and a collider, and it is set at the midpoint of car and
        // camera, so it lies on the line between them.
        GameObject body = new GameObject("Body");
        body.layer = LayerMask.NameToLayer("Cube");
        body.AddComponent<BoxCollider>();
        Material material = body.AddComponent<MeshRenderer>().material;
        body.transform.localScale = new Vector3(4, 4, 4);
        body.transform.position = (Race.Car.position + Camera.mainCamera.transform.position) / 2;
        Play.Do("wait 0.05");
        // One frame of 0.05 s is enough to fade the cube to alpha 0.4, and moving it 100 up
        // restores alpha 1.
        Assert.Equal(0.4f, material.GetColor("_TintColor").a, 3);
        body.transform.position += Vector3.up * 100;
        Play.Do("wait 0.05");
        Assert.Equal(1f, material.GetColor("_TintColor").a, 3);
    });

    [Fact]
    public void A_tilt_steers_in_gravity_mode_within_the_road() => Isolated.Run(() =>
    {
        Race.Start(0, 1);
        Play.Do("tilt 0 0.3 0", "wait 1");
        // A steady tilt holds the car at the road edge, between -7.1 and -6.9 in x, and it does
        // not drive past.
        Assert.True(Race.Car.position.x < -6.9f);
        Assert.True(Race.Car.position.x > -7.1f);
        Play.Do("tilt 0 -0.3 0", "wait 0.3");
        Assert.True(Race.Car.position.x > -6.9f);
    });

    [Fact]
    public void A_finger_drag_moves_the_car_sideways_in_slip_mode() => Isolated.Run(() =>
    {
        LocalDB.updateUseGravity(false);
        Race.Start(0, 1);
        // The finger drags 60 pixels in two 30 pixel steps, so the car ends at 60 times
        // mouseMoveRatio in x, to two decimals.
        Play.Do("press 400 100", "move 430 100", "move 460 100", "release 460 100");
        Assert.Equal(60 * LocalDB.mouseMoveRatio, Race.Car.position.x, 2);
    });

    [Fact]
    public void Sugar_on_the_track_is_collected_and_counted() => Isolated.Run(() =>
    {
        Race.Start(0, 1);
        Race.To(250);
        // The label reads the collected count over 34, and at least 5 pieces are picked up by
        // position 250.
        Assert.Equal(GameUI.curSugar + "/34", Label("SugarNum"));
        Assert.True(GameUI.curSugar >= 5);
    });

    [Fact]
    public void The_magnet_pulls_in_sugar_off_the_car_line() => Isolated.Run(() =>
    {
        Race.Start(0, 1);
        // The car is first steered off the sugar line, so only the magnet can explain the sugar
        // gained afterwards.
        Play.Do("tilt 0 0.3 0", "wait 0.5", "click Magnet");
        Assert.True(PlayerCar.magnetState);
        // The one magnet Init leaves is used up, and the label reads X0.
        Assert.Equal(0, LocalDB.magnetCount);
        Assert.Equal("X0", Label("Magnet/Num"));
        int sugar = GameUI.curSugar;
        Race.To(300);
        Assert.True(GameUI.curSugar > sugar);
    });

    [Fact]
    public void Obstacles_take_lives_shown_by_the_life_icons_and_a_red_score() => Isolated.Run(() =>
    {
        Race.Start(0, 1);
        Race.To(300);
        Play.Do("tilt 0 -0.3 0");
        Race.To(420);
        // One hit takes the car from three lives to two, and the floating score label shows a
        // negative number.
        Assert.Equal(2, GameUI.life);
        Assert.True(Global.score >= 0);
        Assert.Contains("label \"-", Play.Show("GameUI"));
        Play.Do("wait 1");
        // A second later the third icon has moved from Living to Missed.
        Assert.True(Play.Active("Life/Missed/Icon3") && !Play.Active("Life/Living/Icon3"));
    });

    [Fact]
    public void A_shield_takes_the_hit_instead_of_a_life() => Isolated.Run(() =>
    {
        Race.Start(0, 2);
        Play.Do("click Shield", "tilt 0 -0.3 0");
        Assert.True(PlayerCar.shieldState);
        Assert.Equal(0, LocalDB.shieldCount);
        // The shield label uses the form 0X, the reverse of the magnet's X0.
        Assert.Equal("0X", Label("Shield/Num"));
        Race.To(220);
        Assert.Equal(3, GameUI.life);
        // The shield is used up by the hit, and all three lives remain.
        Assert.False(PlayerCar.shieldState);
    });

    /// <summary>Down to one life, the car is steered into the fence, which takes the last.</summary>
    static void LoseTheLastLife()
    {
        // A race starts with three lives, so taking two leaves one for the fence to take.
        GameUI.instance.updateLife(-2, false, false);
        Race.To(300);
        Play.Do("tilt 0 -0.3 0");
        Race.Until(() => ReviveDlg.isShow, 10);
    }

    [Fact]
    public void At_no_lives_left_the_revive_offer_opens_and_bought_with_gold_the_race_goes_on() => Isolated.Run(() =>
    {
        Race.Start(0, 1);
        LocalDB.gold = 5000;
        LoseTheLastLife();
        Play.Do("click Buy", "wait 3");
        // The revive costs the whole 5000 here, and lives go back to three.
        Assert.Equal(0, LocalDB.gold);
        Assert.Equal(3, GameUI.life);
        float z = Race.Car.position.z;
        Play.Do("wait 1");
        Assert.True(Race.Car.position.z > z);
    });

    [Fact]
    public void Without_the_gold_a_revive_goes_to_the_failed_dialog_whose_buttons_work() => Isolated.Run(() =>
    {
        Race.Start(0, 1);
        LoseTheLastLife();
        // With no gold the Buy button leads to the failed dialog instead.
        Play.Do("click Buy", "wait 1");
        Assert.True(Play.Active("Failed"));
        Play.Do("click CheckOut", "wait 0.2");
        // CheckOut bills pack 5, which goes unpaid.
        Assert.Contains("[native] DoBilling 5", Play.Log);
        Assert.Contains("[toast] The purchase did not go through.", Play.Log);
        Play.Do("click Restart", "wait 2");
        // Restart reloads lv0, and the new run has all three lives.
        Assert.Contains("[scene] lv0", Play.Log);
        Race.Until(() => PlayerCar.isReady, 10);
        Assert.Equal(3, GameUI.life);
    });

    [Fact]
    public void Blocks_on_the_track_take_the_lives_and_a_box_pays_until_the_revive_then_the_failed_dialog() => Isolated.Run(() =>
    {
        Race.Start(0, 8);
        Play.Do("tilt 0 0.3 0");
        // Tilting right until position 200 hits one block.
        Race.To(200);
        Assert.Equal(2, GameUI.life);
        Play.Do("tilt 0 -0.3 0");
        Race.To(335);
        // A box pays +100 on the way to the revive offer.
        Assert.Contains("label \"+100\"", Play.Show("GameUI"));
        Race.Until(() => ReviveDlg.isShow, 30);
        // Closing the offer ends in the failed dialog.
        Play.Do("click Close", "wait 1");
        Assert.True(Play.Active("Failed"));
    });

    [Fact]
    public void Closing_the_revive_offer_fails_the_run_and_Menu_returns_to_the_level_select() => Isolated.Run(() =>
    {
        Race.Start(0, 1);
        LoseTheLastLife();
        Play.Do("click Close", "wait 1", "click Menu", "wait 2");
        // Menu from the failed dialog loads the level select scene.
        Assert.Equal("SelectLevel", Application.loadedLevelName);
    });
}
