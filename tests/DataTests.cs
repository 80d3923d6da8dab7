/*
 * Checks the saved data objects: cannon and supporter upgrade levels, achievement progress and
 * claims, map progress, and the gold, diamond and damage-roll helpers. Each test builds its data
 * in memory, then reads back what the objects report or what they wrote to PlayerPrefs or to the
 * save folder GameTest makes for each test.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DataTests : GameTest
{
    /// <summary>
    /// One stat level per cost, each with cap 5, so the number of costs is the number of levels.
    /// </summary>
    private static CanonData Canon(string name, params int[] costs)
    {
        var data = ScriptableObject.CreateInstance<CanonData>();
        data.dataName = name;
        foreach (var cost in costs) data.dataList.Add(new CanonStatData { goldCost = cost, cap = 5 });
        return data;
    }

    [Fact]
    public void UpgradeWalksTheLevelsUnderItsKindsKey()
    {
        var canon = Canon("Ice Cannon", 100, 200);
        var supporter = ScriptableObject.CreateInstance<SupporterData>();
        supporter.dataName = "Ice Cannon";
        supporter.dataList.Add(new SupporterStatData { goldCost = 50 });

        // Before any upgrade nothing is current and the next level is index 0.
        Assert.Null(canon.CurrentStatData);
        Assert.Equal(0, canon.UpgradeIndex);
        Assert.Equal(100, canon.UpgradeStatData.goldCost);

        canon.Upgrade();
        Assert.Equal(100, canon.CurrentStatData.goldCost);
        Assert.Equal(200, canon.UpgradeStatData.goldCost);
        // The first upgrade stores level 0 under CANON plus the name. A supporter with the same
        // name stays unaffected, so the kind is part of the key.
        Assert.Equal(0, PlayerPrefs.GetInt("CANONIce Cannon", -1));
        Assert.Null(supporter.CurrentStatData);

        canon.Upgrade();
        // After both levels the index is 2 and no further level is offered.
        Assert.Equal(2, canon.UpgradeIndex);
        Assert.Null(canon.UpgradeStatData);
    }

    [Fact]
    public void StartingValueUnlocksTheFirstLevel()
    {
        var canon = Canon("Steel Cannon", 0, 300);
        // A starting value of 0 makes the first level current without an upgrade.
        canon.StartingValue = 0;
        Assert.Equal(0, canon.CurrentStatData.goldCost);
        Assert.Equal(300, canon.UpgradeStatData.goldCost);
    }

    [Fact]
    public void AchievementProgressClaimAndPresentItem()
    {
        var achievement = ScriptableObject.CreateInstance<Achievement>();
        var group = new AchievementGroup { groupName = "Kill" };
        group.achievementList.Add(new AchievementItem { name = "Kill 10", total = 10 });
        group.achievementList.Add(new AchievementItem { name = "Kill 50", total = 50 });
        achievement.achievemenGrouptList.Add(group);

        achievement.IncreaseAchivementProgress("Kill", 12);
        // Progress for an unknown group is ignored and reads back as DEFAULT_VALUE.
        achievement.IncreaseAchivementProgress("Unknown", 5);
        Assert.Equal(12, achievement.GetAchivementProgress("Kill"));
        Assert.Equal(Achievement.DEFAULT_VALUE, achievement.GetAchivementProgress("Unknown"));
        var present = achievement.GetAchivementItemList()[0];
        Assert.Equal("Kill 10", present.name);
        // Progress of 12 reaches the first item's total of 10, so it can be claimed. Claiming
        // records 10 and moves on to the 50 item, which 12 does not reach.
        Assert.True(present.canClaim);

        achievement.ClaimAchivementProgress("Kill");
        Assert.Equal(10, achievement.GetClaimAchivementProgress("Kill"));
        present = group.GetPresentAchivement();
        Assert.Equal("Kill 50", present.name);
        Assert.False(present.canClaim);

        // Nothing claimable: claiming again changes nothing.
        achievement.ClaimAchivementProgress("Kill");
        Assert.Equal(10, achievement.GetClaimAchivementProgress("Kill"));
    }

    [Fact]
    public void MapProgressIsSavedAndLoaded()
    {
        // With an empty save folder there is no save, and loading gives level 0 with no stars.
        Assert.False(LevelController.CheckSaveGame());
        var fresh = LevelController.LoadGame();
        Assert.Equal(0, fresh.CurrentLevel);
        Assert.Empty(fresh.StarDictionary);

        LevelController.SaveGame(new MapSaveGame { CurrentLevel = 3, StarDictionary = new Dictionary<int, int> { [0] = 3, [1] = 2, [2] = 1 } });

        Assert.True(LevelController.CheckSaveGame());
        var save = LevelController.LoadGame();
        Assert.Equal(3, save.CurrentLevel);
        Assert.Equal(new Dictionary<int, int> { [0] = 3, [1] = 2, [2] = 1 }, save.StarDictionary);
    }

    [Fact]
    public void GoldDiamondsAndDamageRolls()
    {
        Assert.Equal(969696969, GameUtils.Gold);
        // Setting Gold writes Player_Gold to PlayerPrefs.
        GameUtils.Gold = 120;
        GameUtils.Diamond = 7;
        Assert.Equal(120, PlayerPrefs.GetInt("Player_Gold"));
        Assert.Equal(7, GameUtils.Diamond);

        // 200 rolls between 10 and 40 all stay in range, endpoints included, and equal bounds of
        // 25 return 25.
        for (var i = 0; i < 200; i++)
        {
            var roll = GameUtils.RollDamage(10, 40);
            Assert.InRange(roll, 10f, 40f);
        }
        Assert.Equal(25f, GameUtils.RollDamage(25, 25));
    }
}
