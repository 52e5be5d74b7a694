/*
 * Starts level 1 of page 0 and works the in-race dialogs through clicks, presses and keys,
 * checking both the dialog objects and the game state behind them. Pause must freeze the car's z
 * position while its settings still take effect, and Escape must reopen it. Help pages through a
 * fixed set of 16 pages that wrap around.
 */
using UnityEngine;
using Xunit;

/// <summary>The race's pause, help and end-of-level dialogs.</summary>
public class DialogTests
{
    const string Popup = "/Popup/Camera/Anchor/Popup/";

    [Fact]
    public void Pause_stops_the_game_its_bars_and_steering_work_and_Resume_goes_on() => Isolated.Run(() =>
    {
        Race.Start(0, 1);
        Play.Do("wait 1", "click Pause", "wait 1");
        Assert.True(Play.Active(Popup + "Pause"));
        // The car's z is recorded while paused. It must not change during the settings presses
        // that follow.
        float z = Race.Car.position.z;
        // The press at 250,300 sets the music bar to zero volume, and Slip turns the gravity
        // sensor off.
        Play.Do("press 250 300", "release 250 300", "click Slip", "wait 1");
        Assert.Equal(z, Race.Car.position.z);
        Assert.Equal(0, LocalDB.musicVolume, 2);
        Assert.False(LocalDB.useGravitySensor);
        Play.Do("click Resume", "wait 1");
        // After Resume the car has moved forward past the z it was paused at.
        Assert.True(Race.Car.position.z > z);
        Play.Do("key Escape", "wait 1");
        Assert.True(Play.Active(Popup + "Pause"));
    });

    [Fact]
    public void Pause_Restart_restarts_Menu_leaves_and_GiftBox_opens_the_gift() => Isolated.Run(() =>
    {
        Race.Start(0, 1);
        Play.Do("click Pause", "wait 1", "click GiftBox", "wait 1");
        Assert.True(Play.Active("GiftDlg"));
        Play.Do("click Cancel", "wait 1", "click Pause", "wait 1", "click Restart", "wait 2");
        Assert.Equal(2, Play.Log.Split("[scene] lv0").Length - 1);
        Race.Until(() => PlayerCar.isReady, 10);
        Assert.Equal(1, SelectLevel.curSubLevel);
        Play.Do("click Pause", "wait 1", "click Menu", "wait 2");
        Assert.Equal("SelectLevel", Application.loadedLevelName);
    });

    [Fact]
    public void Help_opens_the_pages_that_turn_round_and_close() => Isolated.Run(() =>
    {
        Race.Start(0, 1);
        Play.Do("click Help", "wait 1");
        UILabel page = Play.At(Popup + "AllHelp/Page").GetComponent<UILabel>();
        Assert.Equal("1/16", page.text);
        // Paging wraps around: Left from page 1 goes to 16, and two Rights from 16 reach page 2.
        Play.Do("click Left");
        Assert.Equal("16/16", page.text);
        Play.Do("click Right", "click Right");
        Assert.Equal("2/16", page.text);
        Play.Do("key Escape", "wait 1");
        Assert.False(Play.Active(Popup + "AllHelp"));
    });

    [Fact]
    public void The_first_level_shows_the_first_help_overlay() => Isolated.Run(() =>
    {
        // The scene is started directly rather than through Race.Start, and the overlay is checked
        // only once the car is ready.
        Play.Start("lv0");
        Race.Until(() => PlayerCar.isReady, 10);
        Play.Do("wait 0.5");
        Assert.True(Play.Active("FirstHelp"));
    });
}
