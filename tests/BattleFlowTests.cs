using System.Linq;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using static BattleStage;

/// <summary>The stage's flow, the enemies' part in it, drops, popups, effects and sounds.</summary>
public class BattleFlowTests
{
    [Fact]
    public void StageShowsTheMovesListSendsTheWavesInTurnAndCompletesTheChallenge()
    {
        Stage.Fresh();
        DataManager.InitPlayerCharacterStats();
        DataManager.SetChallengeProgress(2);
        // Without movesListSeen the moves list opens at start and pauses time until it is closed.
        StageController stage = Open("Challenge-2", movesListSeen: false);

        GameObject movesList = Spawned("UI-MovesList");
        Assert.NotNull(movesList);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("Rice(Clone)", Player.name);
        Assert.NotNull(stage.UI_PlayerInputInstance.GetComponent<UIPlayerControls>());
        Assert.Contains("Wave 1", Stage.Texts());
        Assert.Equal(2, stage.enemyCount);

        Assert.True(Stage.Press("Button-Close"));
        Stage.Frames();
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Spawned("UI-MovesList"));

        Enemy("Sand Thug").characterStats.curHealth = 0;
        Enemy("Rock Hauler").characterStats.curHealth = 0;
        Stage.Frames(3);
        Assert.Contains("Wave 2", Stage.Texts());
        Assert.Equal(1, stage.enemyCount);

        // Beaten again after the transformation it makes at low health.
        CharacterActions keeper = Enemy("Gate Keeper");
        // The loop is capped at 300 frames, so a keeper that never counts as beaten fails the
        // asserts instead of hanging.
        for (int i = 0; i < 300 && stage.enemyCount > 0; i++)
        {
            keeper.characterStats.curHealth = 0;
            Stage.Frames();
        }
        Stage.Frames();

        Assert.Contains("Challenge Complete", Stage.Texts());
        Assert.Contains("Rush - Dash Punch Unlocked", Stage.Texts());
        Assert.True(DataManager.IsChallengeComplete("Challenge-2"));
        // Completing the challenge moves progress from 2 to 3 and unlocks its reward.
        Assert.Equal(3, DataManager.GetChallengeProgress());
        Assert.True(DataManager.IsItemUnlocked("Rush - Dash Punch"));
        // One finished stage gives the ads controller one turn.
        Assert.Equal(1, GameObject.FindWithTag("AdsController").GetComponent<AdsController>().AdTurn());
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void TheMenuButtonLeavesAPausedStageWithTheMenuMusicAndTheNextStageRuns()
    {
        Stage.Fresh();
        Open(movesListSeen: false);
        Menu.Kept<GameMusicController>("GameMusic").PlayBattleMusic();
        Assert.Equal(0f, Time.timeScale);

        Assert.Equal("MainMenu", Menu.Loaded(() => Stage.Press("Button-Menu")));
        Assert.Equal("Menu Theme", Menu.Kept<AudioSource>("GameMusic").clip.name);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TheStageOffersARetryOnceItEndsAndTheNextChallengeOnlyAfterAWinThatHasOne()
    {
        // Only button names are kept, sorted, so the asserts do not depend on the order they were
        // found in.
        string[] ButtonsShown() => Program.ButtonsShown().Select(b => b.name).Where(n => n.StartsWith("Button-")).OrderBy(n => n).ToArray();
        Stage.Fresh();
        // The info panel's start stores the scene that a retry loads.
        Open(setup: () => DataManager.SetCurrentChallengeScene("Stage-Wasteland"));
        Assert.Equal(new[] { "Button-Menu" }, ButtonsShown());
        Player.characterStats.curHealth = 0;
        Stage.Frames(2);
        Assert.Equal(new[] { "Button-Menu", "Button-Retry" }, ButtonsShown());
        Assert.Equal("Stage-Wasteland", Menu.Loaded(() => Stage.Press("Button-Retry")));

        Stage.Frames(2);
        Enemy().characterStats.curHealth = 0;
        Stage.Frames(3);
        // The next-challenge button shows only after a win, beside retry and menu.
        Assert.Equal(new[] { "Button-Menu", "Button-NextChallenge", "Button-Retry" }, ButtonsShown());
        Assert.Equal("Stage-Plains", Menu.Loaded(() => Stage.Press("Button-NextChallenge")));

        // Challenge-2 is the last in the data.
        Stage.Frames(2);
        // Enemies come in waves, so all living ones are beaten every frame, at most 300 times,
        // until none remain.
        for (int i = 0; i < 300 && Object.FindObjectsOfType<EnemyAI>().Any(); i++)
        {
            foreach (EnemyAI enemy in Object.FindObjectsOfType<EnemyAI>()) enemy.GetComponent<CharacterActions>().characterStats.curHealth = 0;
            Stage.Frames();
        }
        Stage.Frames();
        Assert.True(DataManager.IsChallengeComplete("Challenge-2"));
        // After the last challenge no next-challenge button is offered.
        Assert.Equal(new[] { "Button-Menu", "Button-Retry" }, ButtonsShown());
    }

    [Fact]
    public void PlayerDeathEndsTheStageInGameOverAndStopsTheControls()
    {
        Stage.Fresh();
        StageController stage = Open();
        CharacterActions player = Player;

        player.characterStats.curHealth = 0;
        Stage.Frames(2);
        CrossPlatformInputManager.SetAxis("Horizontal", 1);
        Stage.Frames();

        Assert.True(StageController.gameOver);
        Assert.Contains("Game Over", Stage.Texts());
        // Once the game is over the axis input no longer reaches the player.
        Assert.Equal(0f, player.inputX);
        Assert.False(player.characterStats.UI_StatsHub.activeSelf);
        // The enemy count is unchanged by the player's death.
        Assert.Equal(1, stage.enemyCount);
        Assert.False(DataManager.IsChallengeComplete("Challenge-1"));
        Assert.Equal(1, GameObject.FindWithTag("AdsController").GetComponent<AdsController>().AdTurn());
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void EnemyPicksItsStateByDistanceAndOnDeathRewardsOnceAndIsRemoved()
    {
        Stage.Fresh();
        DataManager.InitPlayerCharacterStats();
        StageController stage = Open(setup: () => DataManager.SetStat(DataManager.luckUpgrade, 600));
        CharacterActions player = Player, thug = Enemy();
        var ai = thug.GetComponent<EnemyAI>();
        Place(player, 0);

        // At 8 the thug stays idle, at 4.5 it becomes aware and at 1.2 it fights.
        Place(thug, 8, -1);
        Stage.Frames();
        Assert.True(ai.idleState);
        Place(thug, 4.5f, -1);
        Stage.Frames();
        Assert.True(ai.awareState);
        Place(thug, 1.2f, -1);
        Stage.Frames(2);
        Assert.True(ai.battleState);
        Assert.Same(thug.attacks.combo, thug.currentAttack);
        Assert.True(thug.attacking);

        ai.retreatTime = 0; // as touching an obstacle leaves it
        ai.retreatState = true;
        Stage.Frames();
        Assert.True(ai.retreatState);

        thug.characterStats.curHealth = 0;
        Stage.Frames();
        Assert.True(thug.dead);
        Assert.Equal(0, stage.enemyCount);
        // Killing the thug gives 15 experience and exactly one drop.
        Assert.Equal(15f, player.characterStats.currentExp);
        Assert.Single(Object.FindObjectsOfType<RewardDrop>());
        Assert.DoesNotContain(thug.transform, player.characterTargeting.targets);

        // After 62 frames the body is destroyed, and the reward has not been given a second time.
        Stage.Frames(62);
        Assert.True(thug == null);
        Assert.Equal(0, stage.enemyCount);
        Assert.Equal(15f, DataManager.GetStat(DataManager.currentExp));
        Assert.Single(Object.FindObjectsOfType<RewardDrop>());
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void TouchingADroppedPowerPointGivesOnePointAndRemovesIt()
    {
        Stage.Fresh();
        DataManager.InitPlayerCharacterStats();
        Open(setup: () => DataManager.SetStat(DataManager.luckUpgrade, 600));
        CharacterActions player = Player;

        Enemy().characterStats.curHealth = 0;
        Stage.Frames();
        RewardDrop drop = Object.FindObjectsOfType<RewardDrop>().Single();
        // Standing on the drop's x is enough to pick it up.
        Place(player, drop.transform.position.x);
        Stage.Frames();

        Assert.True(drop == null);
        Assert.Equal(1f, player.characterStats.powerPoints);
        Assert.Equal(1f, DataManager.GetStat(DataManager.powerPoints));
        Assert.Equal(1f, DataManager.GetStat(DataManager.powerPointsPool));
        Assert.Contains("+1 PP", Stage.Texts());
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void EnemyTransformsAtAThirdOfItsHealthWithTheCameraOnIt()
    {
        Stage.Fresh();
        Open("Challenge-2");
        Enemy("Sand Thug").characterStats.curHealth = 0;
        Enemy("Rock Hauler").characterStats.curHealth = 0;
        Stage.Frames(3);
        CharacterActions player = Player, keeper = Enemy("Gate Keeper");
        var ai = keeper.GetComponent<EnemyAI>();
        Assert.Equal(1, ai.numberOfTransformationStages);

        // Blocking as its health reaches a third does not keep it from transforming.
        keeper.blocking = true;
        keeper.characterStats.curHealth = 1;
        Stage.Frames(3);
        CrossPlatformInputManager.SetAxis("Horizontal", 1);
        Stage.Frames();
        Assert.True(StageController.triggerEvent);
        Assert.Same(keeper.transform, CameraController.eventTarget);
        Assert.True(keeper.poweringUp);
        // During the transformation event the player's movement input is ignored.
        Assert.Equal(0f, player.inputX);

        CrossPlatformInputManager.SetAxis("Horizontal", 0);
        Stage.Frames(100);
        Assert.Equal(1, keeper.transformationLevel);
        Assert.Equal("Raging Gate Keeper", keeper.transformationName);
        // The transformation raises health to 13 and fills it, and sets energy to 75.
        Assert.Equal(13, keeper.characterStats.health);
        Assert.Equal(keeper.characterStats.health, keeper.characterStats.curHealth);
        Assert.Equal(75f, keeper.characterStats.curEnergy);
        Assert.Equal(0, ai.numberOfTransformationStages);
        Assert.False(StageController.triggerEvent);
        Assert.Null(CameraController.eventTarget);

        keeper.characterStats.curHealth = 0;
        Stage.Frames();
        Assert.True(keeper.dead);
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void HitsAndPopupsSpawnTextsEffectsAndSoundsThatRemoveThemselves()
    {
        Stage.Fresh();
        Open();
        CharacterActions player = Player, thug = Enemy();
        Place(player, 0);
        Place(thug, 1.2f, -1);
        Tap("Attack");

        Event(player, "AttackHit", 1f);
        Assert.Equal("1", Spawned("UI-FloatText").GetComponent<BattleText>().popUp.text);
        Assert.NotNull(Spawned("Particle-Hit"));
        Assert.NotNull(Spawned("Sfx-punchHit"));
        Stage.Frames();
        // The hit sound removes itself after one frame; the particle and float text remain for up
        // to thirty more.
        Assert.Null(Spawned("Sfx-punchHit"));

        Stage.Frames(30);
        Assert.Null(Spawned("Particle-Hit"));
        Assert.Null(Spawned("UI-FloatText"));
        Assert.Contains("Wave 1", Stage.Texts());
        Stage.Frames(30);
        // The wave text lasts longer than the hit effects, gone within sixty-one frames.
        Assert.DoesNotContain("Wave 1", Stage.Texts());
        Assert.Null(Engine.lastException);
    }
}
