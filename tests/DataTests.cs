/*
 * Loads each of the 45 levels (three pages of fifteen) from the level select. For each one it
 * checks that the sugar placed on the track matches both the count table and the on-screen
 * counter.
 */
using UnityEngine;
using Xunit;

/// <summary>The shipped levels.</summary>
public class DataTests
{
    [Fact]
    public void Every_level_loads_in_the_game_with_the_sugar_its_table_gives() => Isolated.Run(() =>
    {
        for (int big = 0; big < 3; big++)
            for (int sub = 0; sub < 15; sub++)
            {
                // Progress and the page unlock are set again on every pass, before the scene is
                // restarted, so that every level's button can be clicked.
                LocalDB.updateMaxBigLevel(2);
                LocalDB.updateMaxSubLevel(14);
                LocalDB.updateSceneUnlocked(big, true);
                SelectLevel.curBigLevel = 0;
                Play.Start("SelectLevel");
                Play.Do("wait 1.5");
                // The select starts on page 0 because curBigLevel was reset above, so Right is
                // clicked once per page to reach page big.
                for (int i = 0; i < big; i++) Play.Do("click Right", "wait 0.5");
                Play.Do("click " + big + "_" + sub, "wait 2", "click StartGame", "wait 1.5");
                Assert.Equal("lv" + big, Application.loadedLevelName);
                // Sugar is counted both as SUGAR items and as props named Candy. The table index
                // big * 15 + sub flattens page and level, for example 2 * 15 + 4 = 34.
                int sugar = Game.instance.items.FindAll(i => i.type == Item.ITEM_TYPE.SUGAR).Count
                          + Game.instance.propInfo.FindAll(i => i.name == "Candy").Count;
                Assert.Equal(Global.LEVEL_SUGAR_COUNT[big * 15 + sub], sugar);
                Assert.Equal("0/" + sugar, Play.At("SugarNum").GetComponent<UILabel>().text);
            }
    });
}
