/*
 * Starts the menu on empty storage and checks a new player's defaults. It then reloads the menu
 * over changed storage to check that saved progress, level and music volume are kept rather than
 * reset.
 */
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class FirstRunTests
{
    [Fact]
    public void MenuStartSetsUpANewPlayerAndKeepsSavedProgressOnTheNextRun()
    {
        Menu.Start();

        Assert.Equal(1, DataManager.GetChallengeProgress());
        Assert.Equal("Rice", DataManager.GetCharacter());
        Assert.Equal(1f, DataManager.GetStat(DataManager.level));
        Assert.Equal(25f, DataManager.GetStat(DataManager.expToLevelUp));
        Assert.Equal("Combo - Double Strike", DataManager.GetEquip(DataManager.comboAttack));
        // Volume starts at full and quality at level 2. The Play Games platform becomes the active
        // social platform and signs the user in.
        Assert.Equal(1f, GameSettingsController.GetCurrentVolume());
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.Same(PlayGamesPlatform.Instance, Social.Active);
        Assert.True(Social.localUser.authenticated);

        DataManager.SetChallengeProgress(4);
        DataManager.SetStat(DataManager.level, 7);
        // The reloaded menu reads the volume back from this key.
        PlayerPrefs.SetFloat("Music Volume", 0.3f);
        Stage.Load("MainMenu");

        Assert.Equal(4, DataManager.GetChallengeProgress());
        Assert.Equal(7f, DataManager.GetStat(DataManager.level));
        Assert.Equal(0.3f, GameSettingsController.GetCurrentVolume());
    }
}
