/*
 * Drives a battle stage through BattleStage.Open and checks the player's power levels and how they
 * reach the texts and score reports, then experience and level-ups with their caps, then the
 * camera and the target markers. Each test begins with Stage.Fresh, so stored stats start empty.
 * It writes stats into DataManager before or inside Open, then reads them back from the player's
 * CharacterStats, from DataManager and from the texts on screen. Frames are stepped by hand, so
 * each assertion sees only what the steps before it have run. Each test ends by checking that
 * Engine recorded no exception.
 */
using GooglePlayGames;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using static BattleStage;

/// <summary>The player's stats, experience and levels, and the battle camera.</summary>
public class BattleStatsTests
{
    [Fact]
    public void PowerLevelsComeFromLevelAndUpgradesWithHubTextsHighscoreAndOver9000()
    {
        Stage.Fresh();
        DataManager.InitPlayerCharacterStats();
        // The level is stored before Open and the two upgrades inside its setup, after the menu's
        // first frame.
        DataManager.SetStat(DataManager.level, 50);
        Open(setup: () =>
        {
            DataManager.SetStat(DataManager.basePowerLevelUpgrade, 30);
            DataManager.SetStat(DataManager.fullPowerLevelUpgrade, 50);
        });
        CharacterStats stats = Player.characterStats;

        // Base power level follows the same formula as the customization tests: 50 x 10 x (1 + 30
        // x 0.3) = 5000.
        Assert.Equal(5000, stats.basePowerLevel);
        Assert.Equal(12750, stats.fullPowerLevel);
        Assert.Equal(1020, stats.health);
        Assert.Equal(6937, stats.currentPowerLevel);
        // On-screen numbers put a dot between thousands, so 6937 reads "6.937 PL" and health 1020
        // reads "1.020". The "50" is the level.
        Assert.Contains("6.937 PL", Stage.Texts());
        Assert.Contains("1.020", Stage.Texts());
        Assert.Contains("50", Stage.Texts());
        // The starting power level is already sent as the highscore and to the leaderboard, but
        // 6937 is under the 9000 that the achievement needs.
        Assert.Equal(6937, DataManager.GetHighscore());
        Assert.Equal(6937, PlayGamesPlatform.Instance.scores[GooglePlayServicesController.leaderboardsID]);
        Assert.False(DataManager.IsItemUnlocked("ACHIEVEMENT_ID_OVER_9000"));

        // Energy is held and never released, so the power level charges over the 70 frames. The
        // highscore follows it past 9000, which unlocks the achievement and reports it as 100
        // percent.
        CrossPlatformInputManager.SetButtonDown("Energy");
        Stage.Frames(70);
        Assert.Contains("New Highscore!", Stage.Texts());
        Assert.Equal(stats.currentPowerLevel, DataManager.GetHighscore());
        Assert.True(DataManager.IsItemUnlocked("ACHIEVEMENT_ID_OVER_9000"));
        Assert.Equal(100.0, PlayGamesPlatform.Instance.achievements["ACHIEVEMENT_ID_OVER_9000"]);
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void ExperienceFromABeatenEnemyLevelsUpWithPointsEnergyAndPopup()
    {
        Stage.Fresh();
        DataManager.InitPlayerCharacterStats();
        // With 20 stored exp and 25 needed at level 1, the enemy's 15 exp makes 35. One level up
        // leaves 35 - 25 = 10, and the next level needs 31.
        DataManager.SetStat(DataManager.currentExp, 20);
        DataManager.SetGameEnergy(3);
        Open();
        CharacterStats stats = Player.characterStats;

        // Zero health is enough for the battle to count the enemy as beaten within the next frame.
        Enemy().characterStats.curHealth = 0;
        Stage.Frames();

        Assert.Equal(2, stats.level);
        Assert.Equal(2f, DataManager.GetStat(DataManager.level));
        Assert.Equal(10f, DataManager.GetStat(DataManager.currentExp));
        Assert.Equal(31f, DataManager.GetStat(DataManager.expToLevelUp));
        // The level up adds 2 power points to both the spendable points and the pool, raises game
        // energy from 3 to 4, and gives a base power level of 2 x 10 = 20 with no upgrades.
        Assert.Equal(2f, stats.powerPoints);
        Assert.Equal(2f, DataManager.GetStat(DataManager.powerPointsPool));
        Assert.Equal(4, DataManager.GetGameEnergy());
        Assert.Equal(20, stats.basePowerLevel);
        Assert.Contains("+15 exp", Stage.Texts());
        Assert.Contains("LEVEL 2", Stage.Texts());
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void LevelUpGainsPointsOnlyUpToThePoolCapAndStopsAtTheLevelCap()
    {
        Stage.Fresh();
        DataManager.InitPlayerCharacterStats();
        // The pool is one point under its cap, so the first level up can add only one point: 3
        // becomes 4 and the pool reaches the cap.
        DataManager.SetStat(DataManager.powerPointsPool, DataManager.powerPointsCap - 1);
        DataManager.SetStat(DataManager.powerPoints, 3);
        Open();
        CharacterStats stats = Player.characterStats;

        stats.AddExp(25);
        Assert.Equal(2, stats.level);
        Assert.Equal(4f, stats.powerPoints);
        Assert.Equal(DataManager.powerPointsCap, DataManager.GetStat(DataManager.powerPointsPool));

        // 32 exp covers the 31 that level 3 needs. With the pool full, the stored points stay at
        // 4.
        stats.AddExp(32);
        Assert.Equal(3, stats.level);
        Assert.Equal(4f, DataManager.GetStat(DataManager.powerPoints));
        Assert.Equal(DataManager.powerPointsCap, DataManager.GetStat(DataManager.powerPointsPool));

        // Only the stored level is raised to the cap while stats.level stays 3. The 1000 exp then
        // levels up neither, so a capped stored level alone stops level ups.
        DataManager.SetStat(DataManager.level, DataManager.levelCap);
        stats.AddExp(1000);
        Assert.Equal(3, stats.level);
        Assert.Equal(DataManager.levelCap, DataManager.GetStat(DataManager.level));

        stats.level = DataManager.levelCap - 1;
        DataManager.SetStat(DataManager.level, stats.level);
        // From one level below the cap, even this much exp stops at the cap.
        stats.AddExp(1e12f);
        Assert.Equal(DataManager.levelCap, stats.level);
        Assert.Equal(DataManager.levelCap, DataManager.GetStat(DataManager.level));
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void CameraZoomsBetweenFightersFollowsThePlayerPointsAtTheTargetAndShakes()
    {
        Stage.Fresh();
        Open();
        CharacterActions player = Player, thug = Enemy();
        Transform camera = Camera.main.transform;
        // The two stand 4.5 apart with the thug facing the player, close enough for the camera to
        // frame both.
        Place(player, 0);
        Place(thug, 4.5f, -1);

        Stage.Frames(300);
        // After 300 frames the camera has settled at their midpoint, pulled back along z by the
        // target distance plus 2.
        Vector3 between = (player.transform.position + thug.transform.position) / 2 - Vector3.forward * (player.TargetDistance() + 2);
        Assert.True(Vector3.Distance(between, camera.position) < 0.01f);
        // The target marker sits 0.6 above the targeted enemy, and only one of the two markers
        // exists at a time.
        Assert.Equal(thug.transform.position + Vector3.up * .6f, Spawned("Target-Indicator").transform.position);
        Assert.Null(Spawned("Target-Direction-Indicator"));
        Assert.True(thug.characterStats.UI_StatsHub.activeSelf);

        // At 30 apart the enemy is out of range. Within one frame the direction marker replaces
        // the target marker and the enemy's stats panel hides.
        Place(player, -15);
        Place(thug, 15, -1);
        Stage.Frames();
        Assert.NotNull(Spawned("Target-Direction-Indicator"));
        Assert.Null(Spawned("Target-Indicator"));
        Assert.False(thug.characterStats.UI_StatsHub.activeSelf);
        Stage.Frames(300);
        // With no enemy in range, the camera follows the player at a fixed z of -6.
        Vector3 follow = new Vector3(player.transform.position.x, player.transform.position.y, -6);
        Assert.True(Vector3.Distance(follow, camera.position) < 0.01f);

        // Pressing Energy shakes the camera off its follow point within two frames.
        CrossPlatformInputManager.SetButtonDown("Energy");
        Stage.Frames(2);
        Assert.True(Vector3.Distance(follow, camera.position) > 0.001f);
        Assert.Null(Engine.lastException);
    }
}
