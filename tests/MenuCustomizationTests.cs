/*
 * Drives the main menu's customization tabs and checks how power points (PP) are spent and
 * refunded on stat levels, abilities and transformations. Each test starts a new player with
 * Menu.Start and writes PP, level and equipment straight into DataManager. It then acts through
 * the rows' own methods or through Stage.Press, which returns false for a button that is not
 * showing. After a change, a frame is stepped before rows, texts and stored values are read back.
 * A new player starts with Rice's Double Strike combo equipped.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuCustomizationTests
{
    [Fact]
    public void StatLevelsCostPPUnlockByLevelAndTheStatsScreenShowsTheUpgradedValues()
    {
        Menu.Start();
        Menu.SetPP(10);
        Menu.Tab("StatUpgrades");
        StatUpgrade power = Stage.Get<StatUpgrade>("Base Power Level"), luck = Stage.Get<StatUpgrade>("Luck");

        // At level 1 base power level is open while luck is still locked.
        Assert.True(power.unlocked.activeSelf);
        Assert.True(luck.locked.activeSelf);
        Assert.False(luck.unlocked.activeSelf);
        // Each level costs 1 PP and each removal refunds it, so three adds and one remove leave
        // level 2 and 10 - 3 + 1 = 8 PP. The stored key is the stat's name followed by 1.
        for (int i = 0; i < 3; i++) { power.AddLevel(); Stage.Frames(1); }
        power.RemoveLevel();
        Assert.Equal(8f, Menu.PP);
        Assert.Equal(2f, DataManager.GetStat("Base Power Level1"));
        // The five stars mark the level, with one active star per level bought.
        Assert.Equal(new[] { power.activeStar, power.activeStar, power.unactiveStar, power.unactiveStar, power.unactiveStar }, power.levelIcons.Select(i => i.color));

        // After a reload at level 3, the level-2 upgrade counts on the stats screen and luck is
        // unlocked.
        DataManager.SetStat(DataManager.level, 3);
        Stage.Load("MainMenu");
        Stage.Frames(1);
        var ui = Stage.Get<UICharacterCustomization>("CustomizationController");

        Assert.Equal(2f, DataManager.GetStat(DataManager.basePowerLevelUpgrade));
        Assert.Equal("48", ui.textBasePowerLevelStatus.text); // level 3 x 10 x (1 + 2 x 0.3)
        Assert.Equal("90", ui.textFullPowerLevelStatus.text);
        Assert.Equal("7", ui.textHealthStatus.text);
        // The PP status shows spendable points over the pool: 8 of 10.
        Assert.Equal("8/10", ui.textPowerPointsStatus.text);
        Assert.True(DataManager.IsItemUnlocked("Luck1"));
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void OnlyTheButtonsThatARowShowsCanBePressedAndABoughtStatCountsAtOnce()
    {
        Menu.Start();
        DataManager.SetStat(DataManager.level, 3);
        Menu.SetPP(4);
        Menu.Tab("Abilities");
        var ui = Stage.Get<UICharacterCustomization>("CustomizationController");

        // At level 3 Dash Punch has no equip button, and the equipped combo has no unequip button.
        Assert.False(Stage.Press("Rush - Dash Punch Equip"));
        Assert.False(Stage.Press("Combo - Double Strike Unequip"));
        // The hint opens a window naming the level needed, and Button-Close takes it away again.
        Assert.True(Stage.Press("Rush - Dash Punch Hint"));
        Stage.Frames(1);
        Assert.Contains("Reach level 5", Stage.Texts());
        Assert.True(Stage.Press("Button-Close"));
        Stage.Frames(1);
        Assert.DoesNotContain("Reach level 5", Stage.Texts());

        Assert.True(Stage.Press("Tab-Transformations"));
        Stage.Frames(1);
        // The pressed tab takes the active colour.
        Assert.Equal(ui.buttonActiveColor, (Color32)ui.panelButtons[3].colors.normalColor);
        Assert.False(Stage.Press("2 - Blaze Form buttonEquip"));
        // Ember Form needs level 3 and 3 PP, so it can be equipped, leaving 1 PP. Blaze Form needs
        // level 5 and stays unpressable.
        Assert.True(Stage.Press("1 - Ember Form buttonEquip"));
        Stage.Frames(1);
        Assert.False(Stage.Press("2 - Blaze Form buttonEquip"));

        Menu.Tab("StatUpgrades");
        // The last PP buys one base power level. That leaves 0 PP, so the full power level's add
        // button is hidden.
        Assert.True(Stage.Press("Base Power Level ButtonAdd"));
        Stage.Frames(1);
        Assert.Equal(1f, DataManager.GetStat(DataManager.basePowerLevelUpgrade));
        Assert.Equal("39", ui.textBasePowerLevelStatus.text); // level 3 x 10 x (1 + 1 x 0.3)
        Assert.Equal(0f, Menu.PP);
        Assert.False(Stage.Press("Full Power Level ButtonAdd"));
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void AStatNeedsEnoughPPAndNeverPassesLevelFive()
    {
        Menu.Start();
        Menu.Tab("StatUpgrades");
        var full = Stage.Get<StatUpgrade>("Full Power Level");

        // A new player has no PP, so the add does nothing and the row shows notEnoughPP instead of
        // its add button.
        full.AddLevel();
        Stage.Frames(1);
        Assert.Equal(0f, DataManager.GetStat("Full Power Level1"));
        Assert.Equal(0f, Menu.PP);
        Assert.True(full.notEnoughPP.activeSelf);
        Assert.False(full.ButtonAdd.gameObject.activeSelf);

        Menu.SetPP(20);
        // Six adds with 20 PP stop at level 5, with five paid for: 20 - 5 = 15. The add button
        // then hides while the remove button stays.
        for (int i = 0; i < 6; i++) { Stage.Frames(1); full.AddLevel(); }
        Stage.Frames(1);
        Assert.Equal(5f, DataManager.GetStat("Full Power Level1"));
        Assert.Equal(15f, Menu.PP);
        Assert.False(full.ButtonAdd.gameObject.activeSelf);
        Assert.True(full.ButtonRemove.gameObject.activeSelf);
    }

    [Fact]
    public void AnAbilityUnlocksByLevelAndIsEquippedForPPWithTheSlotHolderRefunded()
    {
        Menu.Start();
        Menu.SetPP(4);
        // Level 4 is one short of Dash Punch. The rush slot holds another ability whose stored
        // value of 3 is refunded when it is replaced.
        DataManager.SetStat(DataManager.level, 4);
        DataManager.Equip(DataManager.rushAttack, "Rush - Other");
        DataManager.SetStat("Current EquipedRush AttackAbility Value", 3);
        Menu.Tab("Abilities");
        var rush = Stage.Get<AbilityUpgrade>("Rush - Dash Punch");
        Stage.Frames(1);

        // panels[0] is the locked view and panels[1] the open one.
        Assert.True(rush.panels[0].activeSelf);
        Assert.False(rush.panels[1].activeSelf);
        rush.UpenHint(Menu.Hint);
        Stage.Frames(1);
        Assert.Contains("How to unlock", Stage.Texts());
        Assert.Contains("Reach level 5", Stage.Texts());

        // The raised stored level shows the open panel and its equip button, buttons[0], on the
        // next frame.
        DataManager.SetStat(DataManager.level, 5);
        Stage.Frames(1);
        Assert.True(rush.panels[1].activeSelf);
        Assert.True(rush.buttons[0].activeSelf);
        Assert.Contains("Dash Punch", Stage.Texts());
        rush.Equip();
        Stage.Frames(1);
        // Equipping refunds the previous holder's 3 and costs 2, so 4 + 3 - 2 = 5.
        Assert.Equal(5f, Menu.PP);
        Assert.Equal("Rush - Dash Punch", DataManager.GetEquip(DataManager.rushAttack));
        Assert.True(rush.buttons[1].activeSelf);
        Assert.True(rush.buttons[2].activeSelf);

        rush.Unequip();
        Stage.Frames(1);
        // Unequipping refunds the 2 PP (5 + 2 = 7), empties the slot and brings back the equip
        // button.
        Assert.Equal(7f, Menu.PP);
        Assert.Equal("", DataManager.GetEquip(DataManager.rushAttack));
        Assert.True(rush.buttons[0].activeSelf);
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void TheComboSlotCannotBeEmptied()
    {
        Menu.Start();
        Menu.Tab("Abilities");
        var combo = Stage.Get<AbilityUpgrade>("Combo - Double Strike");
        Stage.Frames(1);

        // The equipped combo shows buttons[1] but not buttons[2], which the equipped Dash Punch
        // does show.
        Assert.True(combo.buttons[1].activeSelf);
        Assert.False(combo.buttons[2].activeSelf);
    }

    /// <summary>Rice's forms: "1 - Ember Form" (level 3, 3 PP), the parent of "2 - Blaze Form" (level 5, 3 PP).</summary>
    static (TransformationUpgrade form, TransformationUpgrade child) Tree()
    {
        Menu.Start();
        // 10 PP covers both forms at 3 each.
        Menu.SetPP(10);
        Menu.Tab("Transformations");
        return (Stage.Get<TransformationUpgrade>("1 - Ember Form"), Stage.Get<TransformationUpgrade>("2 - Blaze Form"));
    }

    [Fact]
    public void TransformationsUnlockByLevelAndEquipDownTheTreeIntoTheBranchPool()
    {
        var (form, child) = Tree();
        Stage.Frames(1);
        // At level 1 the parent is locked, and its hint names level 3.
        Assert.True(form.panelLocked.activeSelf);
        form.UpenHint(Menu.Hint);
        Stage.Frames(1);
        Assert.Contains("Reach level 3", Stage.Texts());

        // At level 5 both forms unlock, but the child's upgrade panel shows only once the parent
        // is equipped.
        DataManager.SetStat(DataManager.level, 5);
        Stage.Frames(1);
        Assert.False(form.panelLocked.activeSelf);
        Assert.False(child.panelUpgrade.activeSelf);
        Assert.Contains("Ember Form", Stage.Texts());
        form.Equip();
        Stage.Frames(2);
        Assert.True(child.panelUpgrade.activeSelf);
        child.Equip();
        Stage.Frames(2);

        // Both forms cost 3, so 10 - 6 = 4 PP. The 6 spent is kept as the branch pool under the
        // level-1 slot.
        Assert.Equal(4f, Menu.PP);
        Assert.Equal("1 - Ember Form", DataManager.GetEquip(DataManager.transformationLevel1));
        Assert.Equal("2 - Blaze Form", DataManager.GetEquip(DataManager.transformationLevel2));
        Assert.Equal(6f, DataManager.GetStat(DataManager.transformationLevel1 + "Branch Pool"));
        Assert.True(form.buttonUnequip.activeSelf);
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void UnequippingATransformationRefundsItsBranchAndUnequipsItsChild()
    {
        var (form, child) = Tree();
        DataManager.SetStat(DataManager.level, 5);
        Stage.Frames(1);
        form.Equip();
        Stage.Frames(2);
        child.Equip();
        Stage.Frames(2);

        // Unequipping the parent refunds the whole branch pool (4 + 6 = 10), clears the child's
        // slot as well and hides the child's panel.
        form.Unequip();
        Stage.Frames(2);

        Assert.Equal(10f, Menu.PP);
        Assert.Equal("", DataManager.GetEquip(DataManager.transformationLevel1));
        Assert.Equal("", DataManager.GetEquip(DataManager.transformationLevel2));
        Assert.False(child.panelUpgrade.activeSelf);
    }

    [Fact]
    public void ResetStatsRefundsThePoolKeepingTheLevelAndUnlockAllMaxesProgress()
    {
        Menu.Start();
        DataManager.SetStat(DataManager.level, 7);
        DataManager.SetStat(DataManager.expToLevelUp, 76);
        DataManager.SetStat(DataManager.powerPointsPool, 12);
        DataManager.SetStat(DataManager.powerPoints, 2);
        DataManager.SetStat(DataManager.luckUpgrade, 3);
        DataManager.Equip(DataManager.rushAttack, "Rush - Dash Punch");
        DataManager.Equip(DataManager.transformationLevel1, "1 - Super");

        // ResetStats returns the whole pool of 12 as spendable PP, though only 2 were unspent. It
        // keeps the level and the exp needed, zeroes the upgrades and empties the rush and
        // transformation slots, while the combo stays equipped.
        DataManager.ResetStats();

        Assert.Equal(12f, Menu.PP);
        Assert.Equal(7f, DataManager.GetStat(DataManager.level));
        Assert.Equal(76f, DataManager.GetStat(DataManager.expToLevelUp));
        Assert.Equal(0f, DataManager.GetStat(DataManager.luckUpgrade));
        Assert.Equal("", DataManager.GetEquip(DataManager.rushAttack));
        Assert.Equal("", DataManager.GetEquip(DataManager.transformationLevel1));
        Assert.Equal("Combo - Double Strike", DataManager.GetEquip(DataManager.comboAttack));

        // UnlockAll raises challenge progress, game energy, PP and the pool to their maximums.
        DataManager.UnlockAll();
        Assert.Equal(DataManager.challengeMaxNumber, DataManager.GetChallengeProgress());
        Assert.Equal(DataManager.maxGameEnergy, DataManager.GetGameEnergy());
        Assert.Equal(DataManager.powerPointsCap, Menu.PP);
        Assert.Equal(DataManager.powerPointsCap, DataManager.GetStat(DataManager.powerPointsPool));
    }
}
