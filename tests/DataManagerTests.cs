/*
 * Checks DataManager's game energy, its challenge type flag and its reward deactivation, and the
 * timed pop-up texts from BattleText, each test starting from Stage.Fresh.
 */
using UnityEngine;
using Xunit;

public class DataManagerTests
{
    [Fact]
    public void EnergyIsSpentOneAtATimeAndNeverDropsBelowZero()
    {
        Stage.Fresh();
        // Starting at 1, the second spend finds 0 and leaves it there.
        DataManager.SetGameEnergy(1);
        DataManager.ConsumeGameEnergy();
        DataManager.ConsumeGameEnergy();
        Assert.Equal(0, DataManager.GetGameEnergy());
    }

    [Fact]
    public void OnlyAStoredMainTypeCountsAsAMainChallenge()
    {
        Stage.Fresh();
        // With nothing stored, a challenge counts as a side challenge.
        Assert.False(DataManager.IsMainChallenge());
        DataManager.SetChallengeType(true);
        Assert.True(DataManager.IsMainChallenge());
        DataManager.SetChallengeType(false);
        Assert.False(DataManager.IsMainChallenge());
    }

    [Fact]
    public void DeactivatingRewardsNamesWhatEndedOnceAndLocksBothBonuses()
    {
        Stage.Fresh();
        DataManager.UnlockItem(DataManager.rewardExpBonus);
        DataManager.UnlockItem(DataManager.rewardPowerPointDropBonus);

        // Without rewardDeactivate set, the call changes nothing and shows no text.
        DataManager.DeactivateRewardsLogic();
        Assert.Empty(Stage.Texts());

        DataManager.rewardDeactivate = true;
        DataManager.DeactivateRewardsLogic();
        // With both bonuses active it shows one combined text, locks both and clears the flag, so
        // a further call needs the flag set again.
        Assert.Equal(new[] { "All Bonuses Deactivated" }, Stage.Texts());
        Assert.False(DataManager.IsItemUnlocked(DataManager.rewardExpBonus));
        Assert.False(DataManager.IsItemUnlocked(DataManager.rewardPowerPointDropBonus));
        Assert.False(DataManager.rewardDeactivate);

        DataManager.UnlockItem(DataManager.rewardExpBonus);
        DataManager.rewardDeactivate = true;
        DataManager.DeactivateRewardsLogic();
        // With only the exp bonus active, the text names just that bonus.
        Assert.Contains("Exp Bonus Deactivated", Stage.Texts());
    }

    [Fact]
    public void PopUpsRemoveThemselvesAfterTheirLifetime()
    {
        Stage.Fresh();
        BattleText.TriggerBonusPopUp("Success");
        Stage.Frames(1);
        Assert.Equal(new[] { "Success" }, Stage.Texts());
        // The pop-up shows on the frame after it is triggered and is gone within 90 more frames.
        Stage.Frames(90);
        Assert.Empty(Stage.Texts());
    }
}
