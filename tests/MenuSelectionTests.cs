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
        var names = new[] { "Rice", "Kid" };
        var selection = Stage.Make<CharacterSelection>(init: s =>
        {
            s.disabledColor = new Color32(60, 60, 60, 255);
            for (int i = 0; i < 2; i++)
            {
                s.characterButtons[i].name = "Button-" + names[i];
                s.characterAvatars[i].name = names[i];
            }
        }, arrayLength: 2);
        Stage.Frames(1);
        Assert.True(selection.characterAvatars[0].activeSelf);

        selection.SetCharacter("Kid");
        Stage.Frames(1);

        Assert.Equal("Kid", DataManager.GetCharacter());
        Assert.Equal((Color)selection.disabledColor, selection.characterButtons[0].color);
        Assert.Equal(Color.white, selection.characterButtons[1].color);
        Assert.False(selection.characterAvatars[0].activeSelf);
        Assert.True(selection.characterAvatars[1].activeSelf);
        Assert.Contains("Kid", Stage.Texts());
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void SagasOpenInTurnFromProgressAndTheNextSagaButtonShowsOnceTheLastChallengeIsComplete()
    {
        Menu.Start();
        var icons = new[] { new Sprite { name = "Locked" }, new Sprite { name = "Unlocked" }, new Sprite { name = "Completed" } };
        var first = Stage.Make<SagaSelection>("Saga-1", s => { s.parent = null; s.icons = icons; s.requiredChallengeToComplete = 2; });
        var second = Stage.Make<SagaSelection>("Saga-2", s =>
        {
            s.parent = first.gameObject;
            s.icons = icons;
            s.requiredChallengeToComplete = 4;
            s.sagaNameLine1 = "Second";
            s.sagaNameLine2 = "Saga";
        });
        NextSagaSelect Next() => Stage.Make<NextSagaSelect>(init: n => n.lastChallenge = Menu.Challenge(2));
        var next = Next();
        Stage.Frames(2);

        Assert.Equal("Unlocked", first.icon.sprite.name);
        Assert.Equal("Locked", second.icon.sprite.name);
        Assert.Equal("Locked", second.textSagaName.text);
        Assert.Equal(Color.black, second.image.color);
        Assert.False(next.buttonNextSaga.activeSelf);
        Assert.Null(Menu.Loaded(() => second.SelectSaga(second.gameObject)));

        DataManager.SetChallengeProgress(3);
        DataManager.TriggerLevelComplete("Challenge-2");
        next = Next();
        Stage.Frames(2);

        Assert.Equal("Completed", first.icon.sprite.name);
        Assert.Equal("Unlocked", second.icon.sprite.name);
        Assert.Equal("Second\nSaga", second.textSagaName.text);
        Assert.True(next.buttonNextSaga.activeSelf);
        next.SetSaga(second.gameObject);
        Assert.Equal("Saga-2", DataManager.GetSaga());
        Assert.Equal("ModeSelection", Menu.Loaded(() => first.SelectSaga(first.gameObject)));
        Assert.Equal("Saga-1", DataManager.GetSaga());
    }

    [Fact]
    public void TheChallengeListLocksAboveProgressColoursCompletedOnesOpensSideOnesAndKeepsItsScroll()
    {
        Menu.Start();
        DataManager.SetChallengeProgress(2);
        DataManager.TriggerLevelComplete("Challenge-1");
        var done = Menu.Challenge(1);
        var open = Menu.Challenge(2);
        var locked = Menu.Challenge(3);
        var side = Menu.Challenge(1, done);
        var closedSide = Menu.Challenge(1, open);
        ChallengeListSavePosition List() => Stage.Make<ChallengeListSavePosition>(init: l =>
        {
            l.sagaName = "Saga-1";
            l.thisScrollRect = l.gameObject.AddComponent<ScrollRect>();
        });
        var list = List();
        Stage.Frames(1);

        Assert.Equal(Color.blue, done.text_challengeNumber.color);
        Assert.Equal(Color.blue, done.button.GetComponent<Outline>().effectColor);
        Assert.Equal(Color.red, open.text_challengeNumber.color);
        Assert.True(locked.iconLocked.activeSelf);
        Assert.False(locked.text_challengeNumber.gameObject.activeSelf);
        Assert.True(side.button.gameObject.activeSelf);
        Assert.False(closedSide.button.gameObject.activeSelf);
        Assert.Equal(new[] { "1", "2", "1 - 1" }, Stage.Texts());
        Assert.Equal(new Vector2(0, 0.5f), list.thisScrollRect.normalizedPosition);

        list.thisScrollRect.normalizedPosition = new Vector2(0, 0.2f);
        list.SavePosition();
        list = List();
        Stage.Frames(1);
        Assert.Equal(new Vector2(0, 0.2f), list.thisScrollRect.normalizedPosition);
    }

    [Fact]
    public void ChallengeInfoShowsLocationWavesAndRewardAndStoresTheChosenChallenge()
    {
        Menu.Start();
        DataManager.SetChallengeProgress(2);
        DataManager.TriggerLevelComplete("Challenge-1");
        var main = Menu.Challenge(2);
        var side = Menu.Challenge(1, Menu.Challenge(1));
        Stage.Frames(1);

        main.OpenInfoWindow();
        var panel = Menu.Panel();
        Assert.Equal(new[] { "Stage-Plains", "2", "Rush - Dash Punch" },
            new[] { panel.status_location.text, panel.status_waves.text, panel.status_reward.text });
        Assert.Equal(2, DataManager.GetChallengeIndex());
        Assert.True(DataManager.IsMainChallenge());
        Assert.Equal("Challenge-2", DataManager.GetCurrentChallengeLevel());

        panel.HidePanel();
        Stage.Frames(1);
        side.OpenInfoWindow();
        panel = Menu.Panel();
        Assert.Equal(new[] { "Stage-Wasteland", "1", "- No reward" },
            new[] { panel.status_location.text, panel.status_waves.text, panel.status_reward.text });
        Assert.Equal(1, DataManager.GetChallengeIndex());
        Assert.Equal(1, DataManager.GetSideChallengeIndex());
        Assert.False(DataManager.IsMainChallenge());
        Assert.Equal("Challenge-1-1", DataManager.GetCurrentChallengeLevel());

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
        var locked = Menu.Challenge(2);
        var side = Menu.Challenge(1, Menu.Challenge(1));
        Stage.Frames(1);

        locked.OpenInfoWindow();
        side.OpenInfoWindow();

        Assert.Empty(Object.FindObjectsOfType<UIChallengeInfoPanel>());
        Assert.Equal("", DataManager.GetCurrentChallengeLevel());
        Assert.Equal(0, DataManager.GetChallengeIndex());
    }

    [Fact]
    public void StartingAChallengeSpendsEnergyPlaysBattleMusicAndLoadsItsSceneOrOffersMoreEnergy()
    {
        Menu.Start();
        var music = Menu.Music();
        var challenge = Menu.Challenge(1);
        Stage.Frames(1);
        challenge.OpenInfoWindow();
        Stage.Frames(1);

        var panel = Menu.Panel();
        Assert.False(panel.buttonStart.activeSelf);
        Assert.True(panel.buttonGetMoreEnergy.activeSelf);
        Assert.Null(Menu.Loaded(panel.StartChallenge));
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
        Assert.Equal("Stage-Plains", Menu.Loaded(panel.StartChallenge));
        Assert.Equal("Stage-Plains", DataManager.GetCurrentChallengeScene());
        Assert.Equal(1, DataManager.GetGameEnergy());
        Assert.Contains(music.GetComponent<AudioSource>().clip, music.battleMusic);
        Assert.Null(Engine.lastException);
    }
}
