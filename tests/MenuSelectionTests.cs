/*
 * Drives the main menu's character, saga and challenge screens and checks what they store in
 * DataManager, what they show and which scene they load. Each test starts a new player with
 * Menu.Start at progress 1, then raises progress and marks challenges complete through DataManager
 * to see the lists change. Menu.Loaded reports the scene an action loaded, or null when none
 * loaded. The challenge info panel is reached through Menu.Panel after OpenInfoWindow.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MenuSelectionTests
{
    [Fact]
    public void ChoosingACharacterStoresItHighlightsItsButtonAndShowsItsAvatar()
    {
        Menu.Start();
        var selection = Stage.Get<CharacterSelection>("CharacterSelection");
        Image button = Stage.Get<Image>("Button-Rice");
        GameObject avatar = Scenes.objects["Rice"];
        Stage.Frames(1);

        // Choosing Kid greys Rice's button with the selection's disabled colour and hides Rice's
        // avatar. Choosing Rice again turns the button white and shows the avatar.
        selection.SetCharacter("Kid");
        Stage.Frames(1);
        Assert.Equal("Kid", DataManager.GetCharacter());
        Assert.Equal((Color)selection.disabledColor, button.color);
        Assert.False(avatar.activeSelf);
        Assert.Contains("Kid", Stage.Texts());

        selection.SetCharacter("Rice");
        Stage.Frames(1);
        Assert.Equal(Color.white, button.color);
        Assert.True(avatar.activeSelf);
        Assert.Contains("Rice", Stage.Texts());
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void SagasOpenInTurnFromProgressAndTheNextSagaButtonShowsOnceTheLastChallengeIsComplete()
    {
        Menu.Start();
        SagaSelection first = Stage.Get<SagaSelection>("Saga-1"), second = Stage.Get<SagaSelection>("Saga-2");
        Stage.Frames(2);

        // At progress 1 only the first saga is open. The locked one hides its name behind "Locked"
        // and a black image, and selecting it loads nothing.
        Assert.Equal("Unlocked", first.icon.sprite.name);
        Assert.Equal("Locked", second.icon.sprite.name);
        Assert.Equal("Locked", second.textSagaName.text);
        Assert.Equal(Color.black, second.image.color);
        Assert.Null(Menu.Loaded(() => second.SelectSaga(second.gameObject)));
        Assert.Equal("ModeSelection", Menu.Loaded(() => first.SelectSaga(first.gameObject)));
        Assert.Equal("Saga-1", DataManager.GetSaga());
        var next = Stage.Get<NextSagaSelect>("NextSaga");
        Stage.Frames(1);
        // The next-saga button stays hidden while the saga's last challenge is incomplete.
        Assert.False(next.buttonNextSaga.activeSelf);

        // Progress 2 with Challenge-1 complete finishes the first saga, so the rebuilt list shows
        // the next-saga button.
        DataManager.SetChallengeProgress(2);
        DataManager.TriggerLevelComplete("Challenge-1");
        Menu.ChallengeList();
        next = Stage.Get<NextSagaSelect>("NextSaga");
        Assert.True(next.buttonNextSaga.activeSelf);
        // One press stores the next saga and opens its list.
        Assert.Equal("ModeSelection", Menu.Loaded(() => Stage.Press("Saga-2")));
        Assert.Equal("Saga-2", DataManager.GetSaga());
        Assert.Equal("Saga-2", Stage.Get<ChallengeListSavePosition>("Saga-2").sagaName);

        // On a new menu load the first saga shows as completed and the second as open under its
        // own name.
        Stage.Load("MainMenu");
        first = Stage.Get<SagaSelection>("Saga-1");
        second = Stage.Get<SagaSelection>("Saga-2");
        Stage.Frames(2);
        Assert.Equal("Completed", first.icon.sprite.name);
        Assert.Equal("Unlocked", second.icon.sprite.name);
        Assert.Equal("Second\nSaga", second.textSagaName.text);
    }

    [Fact]
    public void TheChallengeListLocksAboveProgressColoursCompletedOnesOpensSideOnesAndKeepsItsScroll()
    {
        Menu.Start();
        Menu.ChallengeList();
        var list = Stage.Get<ChallengeListSavePosition>("Saga-1");
        // The side challenge Challenge-1-1 stays hidden until Challenge-1 is complete.
        Assert.False(Menu.Challenge("Challenge-1-1").button.gameObject.activeSelf);
        // A list starts half-scrolled. The saved 0.2 comes back when the list is built again, even
        // after another saga's list was shown.
        Assert.Equal(new Vector2(0, 0.5f), list.thisScrollRect.normalizedPosition);
        list.thisScrollRect.normalizedPosition = new Vector2(0, 0.2f);
        list.SavePosition();
        Menu.ChallengeList("Saga-2");
        // Above progress, the main challenge shows a lock icon instead of its number.
        Assert.True(Menu.Challenge("Challenge-2").iconLocked.activeSelf);
        Assert.False(Menu.Challenge("Challenge-2").text_challengeNumber.gameObject.activeSelf);

        DataManager.SetChallengeProgress(2);
        DataManager.TriggerLevelComplete("Challenge-1");
        Menu.ChallengeList();
        ChallengeSelect done = Menu.Challenge("Challenge-1");

        Assert.Equal(done.completedChallengeColor, done.text_challengeNumber.color);
        Assert.Equal(done.completedChallengeColor, done.button.GetComponent<Outline>().effectColor);
        Assert.True(Menu.Challenge("Challenge-1-1").button.gameObject.activeSelf);
        // Completing Challenge-1 gives its number and outline the completed colour and shows the
        // side challenge. The texts then read the main number, the side number as "1 - 1" and the
        // next-saga button.
        Assert.Equal(new[] { "1", "1 - 1", "Next Saga" }, Stage.Texts());
        Assert.Equal(new Vector2(0, 0.2f), Stage.Get<ChallengeListSavePosition>("Saga-1").thisScrollRect.normalizedPosition);

        // Each saga's list holds its own challenges.
        Menu.ChallengeList("Saga-2");
        ChallengeSelect open = Menu.Challenge("Challenge-2");
        // At progress 2, Challenge-2 opens with the uncompleted colour.
        Assert.Equal(open.uncompletedChallengeColor, open.text_challengeNumber.color);
        Assert.NotEqual(open.completedChallengeColor, open.uncompletedChallengeColor);
        Assert.False(open.iconLocked.activeSelf);
        Assert.Equal(new[] { "2" }, Stage.Texts());
    }

    [Fact]
    public void ChallengeInfoShowsLocationWavesAndRewardAndStoresTheChosenChallenge()
    {
        Menu.Start();
        DataManager.SetChallengeProgress(2);
        DataManager.TriggerLevelComplete("Challenge-1");
        Menu.ChallengeList();
        // Opening a side challenge stores main index 1, side index 1 and the side type, as
        // BattleStage.Open derives them from the name.
        Menu.Challenge("Challenge-1-1").OpenInfoWindow();
        var panel = Menu.Panel();
        // This side challenge has one wave and no reward.
        Assert.Equal(new[] { "Stage-Wasteland", "1", "- No reward" },
            new[] { panel.status_location.text, panel.status_waves.text, panel.status_reward.text });
        Assert.Equal(1, DataManager.GetChallengeIndex());
        Assert.Equal(1, DataManager.GetSideChallengeIndex());
        Assert.False(DataManager.IsMainChallenge());
        Assert.Equal("Challenge-1-1", DataManager.GetCurrentChallengeLevel());

        // The close button starts the closing clip, which ends in HidePanel.
        Assert.True(Stage.Press("Button-Close"));
        // Ten played frames run the closing clip through to HidePanel, which removes the panel.
        Stage.Played(10);
        Assert.Empty(Object.FindObjectsOfType<UIChallengeInfoPanel>());
        Menu.ChallengeList("Saga-2");
        ChallengeSelect main = Menu.Challenge("Challenge-2");
        main.OpenInfoWindow();
        panel = Menu.Panel();
        // The main challenge names its reward ability until that item is unlocked, and then shows
        // "Reward claimed!".
        Assert.Equal(new[] { "Stage-Plains", "2", "Rush - Dash Punch" },
            new[] { panel.status_location.text, panel.status_waves.text, panel.status_reward.text });
        Assert.Equal(2, DataManager.GetChallengeIndex());
        Assert.True(DataManager.IsMainChallenge());
        Assert.Equal("Challenge-2", DataManager.GetCurrentChallengeLevel());

        panel.HidePanel();
        Stage.Frames(1);
        DataManager.UnlockItem("Rush - Dash Punch");
        main.OpenInfoWindow();
        Assert.Equal("Reward claimed!", Menu.Panel().status_reward.text);
    }

    [Fact]
    public void ALockedChallengeOpensNothing()
    {
        Menu.Start();
        Menu.ChallengeList();
        // At progress 1 neither the hidden side challenge nor the locked Challenge-2 opens a
        // panel, and the stored challenge keeps its defaults: an empty name and index 0.
        Menu.Challenge("Challenge-1-1").OpenInfoWindow();
        Menu.ChallengeList("Saga-2");
        Menu.Challenge("Challenge-2").OpenInfoWindow();

        Assert.Empty(Object.FindObjectsOfType<UIChallengeInfoPanel>());
        Assert.Equal("", DataManager.GetCurrentChallengeLevel());
        Assert.Equal(0, DataManager.GetChallengeIndex());
    }

    [Fact]
    public void StartingAChallengeSpendsEnergyPlaysBattleMusicAndLoadsItsSceneOrOffersMoreEnergy()
    {
        Menu.Start();
        Menu.ChallengeList();
        var music = Menu.Kept<GameMusicController>("GameMusic");
        var challenge = Menu.Challenge("Challenge-1");
        challenge.OpenInfoWindow();
        Stage.Frames(1);

        var panel = Menu.Panel();
        // A new player lacks the energy for Challenge-1. The panel shows the get-more-energy
        // button instead of start, and starting loads nothing.
        Assert.False(panel.buttonStart.activeSelf);
        Assert.True(panel.buttonGetMoreEnergy.activeSelf);
        Assert.Null(Menu.Loaded(panel.StartChallenge));
        // TriggerHide only sets the animator's Close flag; HidePanel is what removes the panel.
        panel.TriggerHide();
        Assert.True(panel.GetComponent<Animator>().GetBool("Close"));
        panel.HidePanel();
        Stage.Frames(1);
        Assert.Empty(Object.FindObjectsOfType<UIChallengeInfoPanel>());

        DataManager.SetGameEnergy(2);
        challenge.OpenInfoWindow();
        Stage.Frames(1);
        panel = Menu.Panel();
        Assert.True(panel.buttonStart.activeSelf);
        Assert.False(panel.buttonGetMoreEnergy.activeSelf);
        // With 2 energy, starting spends one, stores and loads the challenge's scene, and switches
        // the kept music object to one of its battle clips.
        Assert.Equal("Stage-Plains", Menu.Loaded(panel.StartChallenge));
        Assert.Equal("Stage-Plains", DataManager.GetCurrentChallengeScene());
        Assert.Equal(1, DataManager.GetGameEnergy());
        Assert.Contains(music.GetComponent<AudioSource>().clip, music.battleMusic);
        Assert.Null(Engine.lastException);
    }
}
