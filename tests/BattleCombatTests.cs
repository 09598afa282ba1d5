using System.Linq;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using static BattleStage;

/// <summary>The player's controls and the fight: hits, blasts, dodges, transformations, targets.</summary>
public class BattleCombatTests
{
    const string Combo = "Combo - Double Strike";

    static void Equip(string slot, string name)
    {
        DataManager.InitPlayerCharacterStats();
        DataManager.Equip(slot, name);
    }

    /// <summary>A standing blast as its clip plays it, if it plays: pressed, charged on the pivot, let go, ended.</summary>
    static EnergyAttack SmallBlast(CharacterActions character)
    {
        Tap("Blast");
        // The clip does not start when energy is short, and then no blast exists to return.
        if (!character.animController.GetBool("Small Blast")) return null;
        Event(character, "InitBlastType");
        // The newest blast is taken as this press's own, since earlier ones may still be in
        // flight.
        EnergyAttack blast = Object.FindObjectsOfType<EnergyAttack>().LastOrDefault();
        Event(character, "ReleaseBlast");
        Finish(character, "Small Blast");
        return blast;
    }

    [Fact]
    public void ButtonsMoveAttackBlastBlockTeleportPowerUpAndDashWithTheirIcons()
    {
        Stage.Fresh();
        Equip(DataManager.rushAttack, "Rush - Dash Punch");
        DataManager.Equip(DataManager.smallBlast, "Small - Quick Blast");
        DataManager.Equip(DataManager.bigBlast, "Big - Heavy Blast");
        StageController stage = Open();
        var ui = stage.UI_PlayerInputInstance.GetComponent<UIPlayerControls>();
        CharacterActions player = Player;
        Place(player, 0);
        Place(Enemy(), 4.5f, -1);

        // Ninety-five frames let the stage's opening pass before the buttons are checked.
        Stage.Frames(95);
        Assert.Same(ui.rushAttackIcon, ui.iconAttack.sprite);
        Tap("Attack");
        Assert.Same(player.attacks.rushAttack, player.currentAttack);
        Finish(player, "Rush - Dash Punch");
        Assert.Same(ui.comboAttackIcon, ui.iconAttack.sprite);
        Tap("Attack");
        Assert.Same(player.attacks.combo, player.currentAttack);
        Assert.True(player.attacking);
        Finish(player, Combo);

        Assert.Same(ui.smallBlastIcon, ui.iconBlast.sprite);
        Assert.Same(ui.powerUpIcon, ui.iconEnergy.sprite);
        Tap("Blast");
        Assert.Same(player.attacks.smallBlast, player.currentBlast);
        Finish(player, "Small Blast");

        // Holding Energy for thirty frames, one second, lifts energy from its start of 25 above
        // 35.
        CrossPlatformInputManager.SetButtonDown("Energy");
        Stage.Frames(30);
        Assert.True(player.poweringUp);
        CrossPlatformInputManager.SetButtonUp("Energy");
        Stage.Frames();
        Assert.False(player.poweringUp);
        Assert.True(player.characterStats.curEnergy > 35f);

        CrossPlatformInputManager.SetButtonDown("Block");
        Stage.Frames();
        Assert.True(player.blocking);
        CrossPlatformInputManager.SetButtonUp("Block");
        Stage.Frames();
        Assert.False(player.blocking);
        // The press and release just above count as the first tap, so this single tap completes a
        // double tap.
        Tap("Block");
        Assert.True(player.teleportTriggered);
        Assert.Equal(ui.alternateColor, ui.buttonBlock.colors.normalColor);

        // Moving switches the Blast button to the big blast and the Energy button to the power
        // dash.
        CrossPlatformInputManager.SetAxis("Horizontal", -1);
        Stage.Frames(2);
        Assert.True(player.moving);
        Assert.True(player.transform.position.x < 0f);
        Assert.Same(ui.bigBlastIcon, ui.iconBlast.sprite);
        Assert.Same(ui.powerDashIcon, ui.iconEnergy.sprite);
        Assert.Equal(ui.alternateColor, ui.buttonEnergy.colors.normalColor);
        Tap("Blast");
        Assert.Same(player.attacks.bigBlast, player.currentBlast);
        Finish(player, "Big Blast");

        Stage.Frames();
        CrossPlatformInputManager.SetButtonDown("Energy");
        Stage.Frames();
        Assert.True(player.powerDashing);
        Assert.NotNull(Spawned("Sfx-powerDash"));
        CrossPlatformInputManager.SetButtonUp("Energy");
        Stage.Frames();
        Assert.False(player.powerDashing);
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void RushFromAfarStepsInToTheTargetStopsAtItAndHits()
    {
        Stage.Fresh();
        Equip(DataManager.rushAttack, "Rush - Dash Punch");
        Open();
        CharacterActions player = Player, enemy = Enemy();
        Place(player, 0);
        Place(enemy, 4.5f, -1);
        Stage.Frames(95);
        // Positions can change during the ninety-five-frame wait, so both are placed again to
        // start the rush from 4.5 apart.
        Place(player, 0);
        Place(enemy, 4.5f, -1);
        long health = enemy.characterStats.curHealth;

        CrossPlatformInputManager.SetButtonDown("Attack");
        Stage.Played(1);
        CrossPlatformInputManager.SetButtonUp("Attack");
        Stage.Played(20);
        Assert.True(enemy.characterStats.curHealth < health);
        Assert.True(player.transform.position.x < enemy.transform.position.x);
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void ComboHitsDealDamageAndEnergyStunKnockDownAndChainOnABufferedPress()
    {
        Stage.Fresh();
        Open();
        CharacterActions player = Player, thug = Enemy();
        Place(player, 0);
        Place(thug, 1.2f, -1);
        // The second press arrives while the first hit plays; it is buffered and chains the combo
        // on at the end of hit one.
        Tap("Attack");
        Tap("Attack");
        Assert.True(player.animController.GetBool(Combo));

        // The clip's states and events are driven by hand, so each hit lands exactly when
        // asserted.
        State(player, Combo + "_1");
        Event(player, "AttackHit", 1f);
        // Each plain hit takes one point of the thug's health of 5.
        Assert.Equal(4, thug.characterStats.curHealth);
        Assert.Equal(30f, thug.characterStats.curEnergy);
        Assert.True(thug.hit);
        Assert.False(thug.attacking);
        Assert.False(Spawned("UI-FloatText").GetComponent<Animator>().GetBool("Crit"));
        Event(player, "TriggerStun", 2);
        Assert.True(thug.stunned);

        State(player, Combo + "_1_end");
        Stage.Frames();
        Assert.True(player.attacking);
        State(player, Combo + "_2");
        Event(player, "AttackHit", 1f);
        Event(player, "SetFallSpeed", 3f);
        Event(player, "TriggerFall", 0.5f);
        Assert.Equal(3, thug.characterStats.curHealth);
        Assert.True(thug.falling);
        Assert.Equal(3f, thug.fallSpeed);

        State(player, Combo + "_final");
        Stage.Frames();
        Assert.False(player.attacking);
        Assert.False(player.animController.GetBool(Combo));
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void CriticalHitsDealMoreThanTheAttackPowerAndShowAsCrits()
    {
        Stage.Fresh();
        DataManager.InitPlayerCharacterStats();
        DataManager.SetStat(DataManager.level, 50);
        Open(setup: () => DataManager.SetStat(DataManager.luckUpgrade, 800));
        CharacterActions player = Player, thug = Enemy();
        Place(player, 0);
        Place(thug, 1.2f, -1);
        Tap("Attack");
        // At level 50 the attack power is 11.
        Assert.Equal(11, player.characterStats.attackPower);

        Event(player, "AttackHit", 1f);
        // A critical hit deals 11 to 13 against the thug's 5 health, so its health may go below
        // zero.
        Assert.InRange(thug.characterStats.curHealth, 5 - 13, 5 - 11);
        Assert.True(Spawned("UI-FloatText").GetComponent<Animator>().GetBool("Crit"));

        long health = thug.characterStats.curHealth;
        // With no critical chance, an ordinary hit deals 5 to 11, never more than the attack
        // power.
        player.characterStats.criticalChance = 0;
        Event(player, "AttackHit", 1f);
        Assert.InRange(thug.characterStats.curHealth, health - 11, health - 5);
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void BlockedHitsAndBlastsGiveTheBlockerEnergyInsteadOfDamage()
    {
        Stage.Fresh();
        Open("Challenge-1-1");
        CharacterActions player = Player, hauler = Enemy("Rock Hauler");
        Place(player, 0);
        Place(hauler, 1.2f, -1);
        CrossPlatformInputManager.SetButtonDown("Block");
        Stage.Frames();

        hauler.TriggerAttack(hauler.attacks.combo);
        Event(hauler, "AttackHit", 1f);
        // Health stays at 5 while energy rises from 25 to 27.5 for the blocked hit.
        Assert.Equal(5, player.characterStats.curHealth);
        Assert.Equal(27.5f, player.characterStats.curEnergy);
        Assert.NotNull(Spawned("Particle-Block"));
        Assert.NotNull(Spawned("Sfx-punchBlock"));

        hauler.ComboCancel();
        hauler.TriggerBlast(hauler.attacks.smallBlast);
        Event(hauler, "InitBlastType");
        Event(hauler, "ReleaseBlast");
        Stage.Frames(5);
        Assert.Equal(5, player.characterStats.curHealth);
        // A blocked blast adds 2 more, 27.5 to 29.5, and the blast is removed rather than
        // exploding.
        Assert.Equal(29.5f, player.characterStats.curEnergy);
        Assert.Empty(Object.FindObjectsOfType<EnergyAttack>());
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void BlastCostsEnergyRidesThePivotThenFliesHitsAndExplodes()
    {
        Stage.Fresh();
        Equip(DataManager.smallBlast, "Small - Quick Blast");
        Open();
        CharacterActions player = Player, thug = Enemy();
        Place(player, 0);
        Place(thug, 4.5f, -1);

        Tap("Blast");
        Assert.True(player.animController.GetBool("Small Blast"));
        Event(player, "InitBlastType");
        EnergyAttack blast = Object.FindObjectsOfType<EnergyAttack>().Single();
        // Charging takes 10 of the player's 25 energy at once, before the blast is released.
        Assert.Equal(15f, player.characterStats.curEnergy);
        Stage.Frames(3);
        // Until released the blast follows the pivot, so it sits on it after several frames.
        Assert.Equal(player.blastPivot.position, blast.transform.position);

        Event(player, "ReleaseBlast");
        Stage.Frames(10);
        Assert.True(blast == null);
        Assert.Equal(3, thug.characterStats.curHealth);
        Assert.Equal(29f, thug.characterStats.curEnergy);
        Assert.True(thug.falling);
        Assert.NotNull(Spawned("Particle-Explosion"));
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void BlastWithoutEnoughEnergyIsNotFired()
    {
        Stage.Fresh();
        Equip(DataManager.smallBlast, "Small - Quick Blast");
        Open();
        CharacterActions player = Player;
        Place(player, 0);

        SmallBlast(player);
        SmallBlast(player);
        // Two blasts cost 10 each, leaving 5 of 25, which is below the cost of a third.
        Assert.Equal(5f, player.characterStats.curEnergy);
        Assert.Null(SmallBlast(player));
        Assert.False(player.blasting);
        Assert.Contains("Not enough energy", Stage.Texts());
        Assert.Equal(5f, player.characterStats.curEnergy);
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void DoubleTapDodgesAHitByTeleportingBehindTheAttackerToCounter()
    {
        Stage.Fresh();
        Equip(DataManager.teleportAttack, "Avoid - Back Step");
        Open();
        CharacterActions player = Player, thug = Enemy();
        Place(player, 0);
        Place(thug, 1.2f, -1);
        Stage.Frames(95);

        Tap("Block");
        Tap("Block");
        Assert.True(player.teleportTriggered);
        Event(thug, "AttackHit", 1f);
        Stage.Frames();

        Assert.Equal(5, player.characterStats.curHealth);
        Assert.True(player.transform.position.x > thug.transform.position.x);
        // The dodge counter costs 10 energy, 25 down to 15.
        Assert.Equal(15f, player.characterStats.curEnergy);
        Assert.Same(player.attacks.avoidAttack, player.currentAttack);
        Event(player, "AttackHit", 1f);
        Assert.Equal(4, thug.characterStats.curHealth);
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void DodgeWindowClosesAfterFiveSeconds()
    {
        Stage.Fresh();
        Open();
        CharacterActions player = Player, thug = Enemy();
        Place(player, 0);
        Place(thug, 1.2f, -1);

        Tap("Block");
        Tap("Block");
        Assert.True(player.teleportTriggered);
        // 150 frames at thirty per second are the five seconds of the dodge window.
        Stage.Frames(150);
        Assert.False(player.teleportTriggered);
        Event(thug, "AttackHit", 1f);
        Assert.Equal(4, player.characterStats.curHealth);
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void PoweringUpFillsEnergyThenTransformsScalingPowerLevelAndTheFormDrainsEnergy()
    {
        Stage.Fresh();
        Equip(DataManager.transformationLevel1, "1 - Ember Form");
        Open();
        CharacterActions player = Player;
        Place(player, 0);
        Assert.Equal(2, player.forms.Count);

        CrossPlatformInputManager.SetButtonDown("Energy");
        Stage.Frames(30);
        // After thirty frames energy is 40 to 41; another 150 keep it rising until the form
        // triggers.
        Assert.InRange(player.characterStats.curEnergy, 40f, 41f);
        Stage.Frames(150);
        Assert.Equal(1, player.transformationLevel);
        Assert.Equal("Ember Rice", player.transformationName);
        Assert.True(player.forms[1].gameObject.activeSelf);
        Assert.False(player.forms[0].gameObject.activeSelf);
        Assert.Same(player.forms[1].GetComponent<Animator>(), player.animController);
        Assert.Equal(20, player.characterStats.basePowerLevel);
        // The form doubles the full power level, 30 in the base form to 60.
        Assert.Equal(60, player.characterStats.fullPowerLevel);

        CrossPlatformInputManager.SetButtonUp("Energy");
        Stage.Frames(120);
        // Released, the form drains energy over 120 frames, leaving 90 to 99.
        Assert.InRange(player.characterStats.curEnergy, 90f, 99f);
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void TransformationRevertsToTheBaseFormWhenEnergyRunsOut()
    {
        Stage.Fresh();
        Equip(DataManager.transformationLevel1, "1 - Ember Form");
        Open();
        CharacterActions player = Player;
        CrossPlatformInputManager.SetButtonDown("Energy");
        Stage.Frames(180);
        CrossPlatformInputManager.SetButtonUp("Energy");
        Stage.Frames();
        Assert.Equal(1, player.transformationLevel);

        // Zero energy reverts the form on the next frame.
        player.characterStats.curEnergy = 0;
        Stage.Frames();
        Assert.Equal(0, player.transformationLevel);
        Assert.True(player.forms[0].gameObject.activeSelf);
        Assert.Equal("Rice", player.transformationName);
        Assert.Equal(30, player.characterStats.fullPowerLevel);
        Assert.NotNull(Spawned("Sfx-revertTransformation"));
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void TargetsAreSortedNearestFirstAndAttacksComeFromTheEquippedSlots()
    {
        Stage.Fresh();
        Equip(DataManager.smallBlast, "Small - Quick Blast");
        Open("Challenge-2");
        CharacterActions player = Player, thug = Enemy("Sand Thug"), hauler = Enemy("Rock Hauler");
        Place(player, 0);
        Place(thug, 4.5f, -1);
        Place(hauler, 7f, -1);
        Stage.Frames();
        // The thug at 4.5 comes before the hauler at 7, nearest first.
        Assert.Equal(new[] { thug.transform, hauler.transform }, player.characterTargeting.targets);
        Assert.Same(player.transform, thug.target);

        // At -3.5 the hauler is nearer than the thug at 4.5, so it becomes the target.
        Place(hauler, -3.5f);
        Stage.Frames();
        Assert.Same(hauler.transform, player.target);

        Assert.Equal("Double Strike", player.attacks.combo.attackName);
        Assert.Equal("Quick Blast", player.attacks.smallBlast.blastName);
        Assert.Null(player.attacks.rushAttack);
        Assert.Equal("Dash Punch", hauler.attacks.rushAttack.attackName);

        // A dead enemy leaves the target list on the next frame.
        thug.characterStats.curHealth = 0;
        Stage.Frames();
        Assert.Equal(new[] { hauler.transform }, player.characterTargeting.targets);
        Assert.Null(Engine.lastException);
    }
}
