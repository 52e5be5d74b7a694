/*
 * Starts the splash screens and the main menu, then drives the menu's buttons and dialogs. The
 * checks cover the scene loaded, log lines from the native bridge, alerts and toasts, and saved
 * preferences. Most tests wait 4 seconds after starting MainMenu before clicking, so the entry
 * tweens have finished. Scene changes are read either from Application.loadedLevelName or from the
 * [scene] lines in Play.Log.
 */
using UnityEngine;
using Xunit;

/// <summary>The start and the main menu.</summary>
public class MenuTests
{
    [Theory]
    [InlineData("Splash")]
    [InlineData("SplashTV")]
    [InlineData("SplashYiDongMM")]
    public void A_splash_ends_on_the_main_menu_with_the_native_bridge_started(string splash) => Isolated.Run(SplashToMenu, splash);

    /// <summary>
    /// Shared by the three splash variants. After 12 seconds each must have moved on to MainMenu
    /// and started the native bridge, with the splash's own root object gone.
    /// </summary>
    static void SplashToMenu(string splash)
    {
        Play.Start(splash);
        Play.Do("wait 12");
        Assert.Contains("[scene] MainMenu", Play.Log);
        Assert.Contains("[native] Init", Play.Log);
        Assert.Null(GameObject.Find(splash));
        Assert.NotNull(Play.Find("Play"));
    }

    [Fact]
    public void The_menu_tweens_in_the_play_button_pulses_and_the_backdrop_runs() => Isolated.Run(() =>
    {
        Play.Start("MainMenu");
        // The backdrop is found before the wait so its z can be compared later.
        Transform move = GameObject.Find("/MenuScene/Move").transform;
        Play.Do("wait 4");
        Transform play = Play.Find("Play");
        Assert.True(play.GetComponent<AutoBalloonScale>().auto);
        // Scale and z are sampled 0.3 seconds apart. A changed x scale shows the pulse, and a
        // greater z shows the backdrop moving.
        float before = play.localScale.x, z = move.position.z;
        Play.Do("wait 0.3");
        Assert.NotEqual(before, play.localScale.x);
        Assert.True(move.position.z > z);
        // The title must have come to rest exactly at the origin once the tween is over.
        Assert.Equal(Vector3.zero, Play.Find("Title").localPosition);
    });

    [Fact]
    public void Play_opens_the_level_select_and_Shop_the_full_shop() => Isolated.Run(() =>
    {
        Play.Start("MainMenu");
        Play.Do("wait 4", "click Play", "wait 2");
        Assert.Equal("SelectLevel", Application.loadedLevelName);
        // The waits after Back let the menu reload and its tweens finish before Shop is clicked.
        Play.Do("wait 2", "click Back", "wait 2", "wait 3", "click Shop", "wait 2");
        Assert.Equal("Shop", Application.loadedLevelName);
        foreach (string tab in new[] { "CarBtn", "WeaponBtn", "BankBtn", "PropBtn" }) Assert.NotNull(Play.Find(tab));
    });

    [Fact]
    public void Settings_set_the_volumes_and_the_steering_and_close_on_a_tap_outside() => Isolated.Run(() =>
    {
        Play.Start("MainMenu");
        Play.Do("wait 4", "click Setting", "wait 1");
        // A press and release at 280,300 lands on the music bar and sets the volume to 0.1.
        Play.Do("press 280 300", "release 280 300");
        Assert.Equal(0.1f, LocalDB.musicVolume, 2);
        Play.Do("click Slip");
        Assert.False(LocalDB.useGravitySensor);
        Play.Do("click Gravity");
        Assert.True(LocalDB.useGravitySensor);
        // Both Escape and a tap at 10,10 outside the panel must close it, judged by MusicBar no
        // longer being found.
        Play.Do("key Escape", "wait 0.5");
        Assert.Null(Play.Find("MusicBar"));
        Play.Do("click Setting", "wait 1", "press 10 10", "release 10 10", "wait 0.5");
        Assert.Null(Play.Find("MusicBar"));
        // The volume is readable from PlayerPrefs at once. The file is checked only after a scene
        // load, by which point a music entry must have been written.
        Assert.Equal(0.1f, PlayerPrefs.GetFloat("music", 1), 2);
        Engine.LoadScene("SelectLevel");
        Assert.Contains("music=f:", System.IO.File.ReadAllText(PlayerPrefs.File));
    });

    [Fact]
    public void Exit_asks_first_No_closes_and_Yes_quits_after_a_moment() => Isolated.Run(() =>
    {
        Play.Start("MainMenu");
        Play.Do("wait 4", "key Escape", "wait 0.2", "click No", "wait 0.5");
        Assert.Null(Play.Find("No"));
        Play.Do("click Exit", "wait 0.2", "click Yes", "wait 0.1");
        // Yes does not quit at once: no quit is requested 0.1 seconds after it, but one is by 0.4
        // seconds.
        Assert.False(Engine.QuitRequested);
        Play.Do("wait 0.3");
        Assert.True(Engine.QuitRequested);
    });

    [Fact]
    public void About_shows_the_native_alert_with_the_about_texts() => Isolated.Run(() =>
    {
        Play.Start("MainMenu");
        Play.Do("wait 4", "click About");
        Assert.Contains("[alert] ABOUT | A candy car racing game.", Play.Log);
    });

    [Fact]
    public void The_gift_offer_answers_unpaid_and_grants_nothing() => Isolated.Run(() =>
    {
        Play.Start("MainMenu");
        Play.Do("wait 4", "click Box", "wait 1");
        int gold = LocalDB.gold;
        // With no payment going through, a failure toast is logged and gold stays the same.
        Play.Do("click Buy", "wait 0.2");
        Assert.Contains("[toast] The purchase did not go through.", Play.Log);
        Assert.Equal(gold, LocalDB.gold);
        Play.Do("click Cancel", "wait 0.5");
        Assert.Null(Play.Find("Cancel"));
    });

    [Fact]
    public void On_a_later_start_the_gift_offer_opens_by_itself() => Isolated.Run(() =>
    {
        // Marking the first play as done makes the menu open the gift offer on its own, which the
        // Cancel button being found confirms.
        LocalDB.updateFirstPlay(false);
        Play.Start("MainMenu");
        Play.Do("wait 5");
        Assert.NotNull(Play.Find("Cancel"));
    });

    [Fact]
    public void The_review_Yes_opens_the_vote_url_and_saves_the_review() => Isolated.Run(() =>
    {
        Play.Start("MainMenu");
        // Yes must log the configured vote url and store review as 1.
        Play.Do("wait 4", "click Review", "wait 0.5", "click Yes");
        Assert.Contains("[url] https://example.com/review", Play.Log);
        Assert.Equal(1, PlayerPrefs.GetInt("review", 0));
    });

    [Fact]
    public void A_menu_button_behind_an_open_dialog_does_nothing() => Isolated.Run(() =>
    {
        Play.Start("MainMenu");
        // Play is clicked while the exit dialog is open. The scene staying MainMenu shows the
        // click had no effect.
        Play.Do("wait 4", "click Exit", "wait 0.5", "click Play", "wait 2");
        Assert.Equal("MainMenu", Application.loadedLevelName);
    });
}
