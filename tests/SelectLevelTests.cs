/*
 * Drives the level select screen and checks what it shows and where its buttons lead. Saved
 * progress is set through LocalDB before the scene starts. Page turns by arrows or by swipes are
 * read from SelectLevel.curBigLevel and from the positions of the Levels and Scenes objects. A
 * picked level opens the shop, an offer, or nothing, depending on its lock state. Each test waits
 * 2 s after loading so that the screen's entry animation has finished.
 */
using UnityEngine;
using Xunit;

/// <summary>The level select.</summary>
public class SelectLevelTests
{
    /// <summary>
    /// Returns the AnimNum at a path, so that counters can be read after their count-up has run.
    /// </summary>
    static AnimNum Number(string path) { return Play.At(path).GetComponent<AnimNum>(); }

    [Fact]
    public void The_screen_shows_gold_stars_and_which_levels_are_open_won_and_perfect() => Isolated.Run(() =>
    {
        LocalDB.updateStar(0, 0, 3);
        LocalDB.updatePerfect(0, 0, 1);
        LocalDB.updateMaxSubLevel(1);
        Play.Start("SelectLevel");
        Play.Do("wait 2");
        // Gold shows the 300 held by default, and Star shows the three saved stars.
        Assert.Equal(300, Number("Gold").curNum());
        Assert.Equal(3, Number("Star").curNum());
        Assert.True(Play.Active("0_0/Perfect") && Play.Active("0_0/WinStar/Star3"));
        // Max sub-level 1 unlocks 0_1 with no stars or perfect mark, while 0_2 stays locked.
        Assert.False(Play.Active("0_1/Lock") || Play.Active("0_1/Perfect") || Play.Active("0_1/WinStar/Star1"));
        Assert.True(Play.Active("0_2/Lock"));
    });

    [Fact]
    public void Arrows_and_a_swipe_turn_the_page_and_the_scenes_follow() => Isolated.Run(() =>
    {
        Play.Start("SelectLevel");
        Play.Do("wait 2", "click Right", "wait 1");
        Assert.Equal(1, SelectLevel.curBigLevel);
        Assert.Equal(1, Play.Find("BigNum").GetComponent<UISpriteAnimation>().currentFrame);
        // Page 1 moves the Scenes backdrop to z -20, and the page frame follows the index.
        Assert.Equal(-20, GameObject.Find("Scenes").transform.localPosition.z, 3);
        // A 300 pixel swipe to the left turns forward one page, and Levels sits at -1600 for page
        // 2, which is 800 per page.
        Play.Do("press 600 240", "move 300 240", "release 300 240", "wait 1");
        Assert.Equal(2, SelectLevel.curBigLevel);
        Assert.Equal(-1600, Play.Find("Levels").localPosition.x, 3);
        Play.Do("click Left", "wait 1");
        Assert.Equal(1, SelectLevel.curBigLevel);
        // Above the physics rate, too.
        Application.targetFrameRate = 120;
        // A swipe to the right turns back, here from page 1 to page 0.
        Play.Do("press 300 240", "move 600 240", "release 600 240", "wait 1");
        Assert.Equal(0, SelectLevel.curBigLevel);
    });

    [Fact]
    public void A_level_tapped_after_a_swipe_there_and_back_opens_the_shop() => Isolated.Run(() =>
    {
        Play.Start("SelectLevel");
        // A swipe away and back must not swallow the next tap, so 0_0 still opens the shop.
        Play.Do("wait 2", "press 600 240", "move 300 240", "release 300 240", "wait 1",
            "press 300 240", "move 600 240", "release 600 240", "wait 1", "click 0_0", "wait 2");
        Assert.Equal("Shop", Application.loadedLevelName);
    });

    [Fact]
    public void A_locked_page_shows_the_stars_it_needs_and_its_levels_cannot_be_picked() => Isolated.Run(() =>
    {
        LocalDB.updateMaxBigLevel(1);
        LocalDB.updateMaxSubLevel(0);
        Play.Start("SelectLevel");
        Play.Do("wait 2", "click Right", "wait 1");
        // With max big level 1 and no stars, the lock shows 0 current stars against 30 needed.
        Assert.Contains("SceneLock\n    CurStar  number 0", Play.Show("SelectLevel"));
        Assert.Equal(30, Number("NeedStar").curNum());
        // A level on a locked page is ignored, and the scene does not change.
        Play.Do("click 1_0", "wait 2");
        Assert.Equal("SelectLevel", Application.loadedLevelName);
    });

    [Fact]
    public void A_level_opens_the_car_and_weapon_shop_whose_StartGame_starts_it() => Isolated.Run(() =>
    {
        Play.Start("SelectLevel");
        Play.Do("wait 2", "click 0_0", "wait 2");
        Assert.Equal("Shop", Application.loadedLevelName);
        // A shop opened from a level shows only cars and weapons, with no bank tab.
        Assert.NotNull(Play.Find("OnlyCarWeapon"));
        Assert.Null(Play.Find("BankBtn"));
        Play.Do("wait 2", "click StartGame", "wait 2");
        Assert.Equal("lv0", Application.loadedLevelName);
        // StartGame loads lv0 for the picked sub-level 0.
        Assert.Equal(0, SelectLevel.curSubLevel);
    });

    [Fact]
    public void The_fourth_level_first_offers_the_gift_and_an_unpaid_Buy_goes_on_to_the_shop() => Isolated.Run(() =>
    {
        LocalDB.updateMaxSubLevel(3);
        Play.Start("SelectLevel");
        // The first pick of level 0_3 shows the gift offer, and an unpaid Buy still goes on to the
        // shop.
        Play.Do("wait 2", "click 0_3", "wait 1", "click Buy", "wait 2");
        Assert.Contains("[toast] The purchase did not go through.", Play.Log);
        Assert.Equal("Shop", Application.loadedLevelName);
    });

    [Fact]
    public void A_locked_level_does_nothing_and_Back_returns_to_the_menu() => Isolated.Run(() =>
    {
        Play.Start("SelectLevel");
        // 0_5 is beyond max sub-level, so the tap does nothing, and Escape acts as Back.
        Play.Do("wait 2", "click 0_5", "wait 2");
        Assert.Equal("SelectLevel", Application.loadedLevelName);
        Play.Do("key Escape", "wait 2");
        Assert.Equal("MainMenu", Application.loadedLevelName);
    });
}
