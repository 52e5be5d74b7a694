/*
 * Drives whole races to their end and checks the completion popup, the saved progress and where
 * each end button leads. Finish starts a level and hands over to ToTheEnd, which gets past the
 * optional secret car offer and closes the slot machine. Every test that uses them therefore
 * begins at the completion popup, with the Next, Restart and Menu buttons showing. Each test body
 * is wrapped in Isolated.Run.
 */
using UnityEngine;
using Xunit;

/// <summary>Reaching the end of a level.</summary>
public class CompleteTests
{
    /// <summary>
    /// Root path of the popup. The labels, stars and flags read below all sit under its Complete
    /// child.
    /// </summary>
    const string Popup = "/Popup/Camera/Anchor/Popup/";

    /// <summary>
    /// Reads the text of one count label on the completion popup, so the asserts compare strings
    /// such as "3/3" rather than numbers.
    /// </summary>
    static string Label(string name) { return Play.At(Popup + "Complete/Nums/" + name).GetComponent<UILabel>().text; }

    /// <summary>Races the level straight to its end and through the count-up and the slot machine.</summary>
    static void Finish(int sub)
    {
        Race.Start(0, sub);
        ToTheEnd();
    }

    /// <summary>Declines a secret car offer if one comes, then closes the slot machine.</summary>
    static void ToTheEnd()
    {
        // The wait accepts either dialog, because on some levels the secret car offer comes up
        // before the slot machine.
        Race.Until(() => SlotDlg.isShow || Play.Active("SecretCarDlg"), 30);
        // If the slot machine is not up yet, the offer is the dialog showing. Closing it lets the
        // flow go on to the slot machine.
        if (!SlotDlg.isShow) Play.Do("click Close");
        Race.Until(() => SlotDlg.isShow, 10);
        // Closing the slot machine leaves the completion popup, and the one-second wait lets it
        // settle before anything is asserted.
        Play.Do("click CloseBtn", "wait 1");
    }

    [Fact]
    public void The_end_counts_the_scores_gives_stars_gold_and_perfect_and_saves_them() => Isolated.Run(() =>
    {
        Finish(1);
        Assert.Equal("3/3", Label("LifeNum"));
        Assert.Equal("34/34", Label("SugarNum"));
        // All 34 sugars give a sugar score of 30000. The total is tied to the distance score plus
        // 60000, so this sugar score accounts for half of that extra.
        Assert.Equal("30000", Label("SugarScore"));
        Assert.Equal(int.Parse(Label("DistanceScore")) + 60000, int.Parse(Label("TotalScore")));
        Assert.Equal(Label("TotalScore"), Label("HighScore"));
        Assert.Equal("170", Label("Gold"));
        Assert.True(Play.Active(Popup + "Complete/Stars/Star3") && Play.Active(Popup + "Complete/Perfect") && Play.Active(Popup + "Complete/New"));
        // The saved file is read as raw text, so these checks depend on its key=tag:value lines,
        // such as star01=i:3.
        string saved = System.IO.File.ReadAllText(PlayerPrefs.File);
        Assert.Contains("star01=i:3", saved);
        Assert.Contains("perfect01=i:1", saved);
        Assert.Contains("score01=i:" + Label("TotalScore"), saved);
        // subLevel moves from 1 to 2 once sub-level 1 is finished.
        Assert.Contains("subLevel=i:2", saved);
        // Gold ends at 470 with 170 shown as earned, so the run starts from 300.
        Assert.Equal(470, LocalDB.gold);
        Assert.True(Play.Active("Next") && Play.Active("Restart") && Play.Active("Menu"));
    });

    [Fact]
    public void Next_goes_through_the_shop_to_the_next_level() => Isolated.Run(() =>
    {
        Finish(1);
        // Next does not go straight to the level. It passes through the Shop scene, and StartGame
        // there loads sub-level 2.
        Play.Do("click Next", "wait 2");
        Assert.Equal("Shop", Application.loadedLevelName);
        Play.Do("wait 2", "click StartGame", "wait 2");
        Race.Until(() => PlayerCar.isReady, 10);
        Assert.Equal(2, SelectLevel.curSubLevel);
    });

    [Fact]
    public void Thirty_stars_unlock_the_second_page() => Isolated.Run(() =>
    {
        LocalDB.Init();
        // Nine levels (5 to 13) at three stars give 27. Finishing sub-level 1 with three more
        // reaches the 30 that unlock page 1.
        for (int i = 5; i < 14; i++) LocalDB.updateStar(0, i, 3);
        Assert.False(LocalDB.sceneUnlocked[1]);
        Finish(1);
        Assert.True(LocalDB.sceneUnlocked[1]);
        // totalStar is compared with SALT added, so the stored count is offset by that value.
        Assert.Equal(LocalDB.SALT + 30, LocalDB.totalStar);
    });

    [Fact]
    public void Next_after_the_last_level_of_a_locked_page_goes_to_the_level_select() => Isolated.Run(() =>
    {
        // Sub-level 14 is the last level of page 0. With page 1 still locked, Next falls back to
        // the level select.
        Finish(14);
        Assert.False(LocalDB.sceneUnlocked[1]);
        Play.Do("click Next", "wait 2");
        Assert.Equal("SelectLevel", Application.loadedLevelName);
    });

    [Fact]
    public void Restart_and_Menu_from_the_end() => Isolated.Run(() =>
    {
        Finish(1);
        Play.Do("click Restart", "wait 2");
        // Counting the lv0 scene lines in the log shows the level was loaded twice: once by Finish
        // and once by Restart.
        Assert.Equal(2, Play.Log.Split("[scene] lv0").Length - 1);
        Race.Until(() => PlayerCar.isReady, 10);
        ToTheEnd();
        Play.Do("click Menu", "wait 2");
        Assert.Equal("SelectLevel", Application.loadedLevelName);
    });

    [Fact]
    public void The_third_level_first_offers_the_gift_then_shows_the_end() => Isolated.Run(() =>
    {
        // Sub-levels count from zero, so 2 is the third level.
        Race.Start(0, 2);
        Race.Until(() => Play.Active("GiftDlg"), 30);
        Assert.False(Play.Active(Popup + "Complete"));
        Play.Do("click Cancel", "wait 1");
        Assert.True(Play.Active(Popup + "Complete"));
    });

    [Fact]
    public void The_secret_car_offer_answers_unpaid_and_goes_on_to_the_end() => Isolated.Run(() =>
    {
        Race.Start(0, 4);
        Race.Until(() => Play.Active("SecretCarDlg"), 30);
        Play.Do("click Buy", "wait 0.5");
        // The log line shows a billing request was sent. Answering unpaid turns the shop's secret
        // car flag off and still moves on to the completion popup.
        Assert.Contains("[native] DoBilling 7", Play.Log);
        Assert.False(LocalDB.shopShowSecretCar);
        Assert.True(Play.Active(Popup + "Complete"));
    });

    [Fact]
    public void Closing_the_secret_car_offer_goes_on_to_the_end() => Isolated.Run(() =>
    {
        Race.Start(0, 4);
        Race.Until(() => Play.Active("SecretCarDlg"), 30);
        Play.Do("click Close", "wait 0.5");
        Assert.True(Play.Active(Popup + "Complete"));
        // A positive star count shows the level was still recorded as completed after the offer
        // was closed.
        Assert.True(LocalDB.levelStars[0, 4] > 0);
    });
}
