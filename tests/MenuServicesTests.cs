/*
 * These tests drive the main menu's service objects through the menu scene and engine frames from
 * the Menu and Stage helpers: settings, music, reward videos, interstitials, Play Games sign-in,
 * sharing, news, analytics, the frame counter and the drifting camera. Each test starts with
 * Menu.Start, which wipes saved values and objects and then loads MainMenu, so no state carries
 * over between tests. Objects that survive scene loads are found by tag through Menu.Kept, and
 * scene objects by name through Stage.Get. Most checks run after at least one frame, because the
 * controllers set up on their first frame.
 */
using System.IO;
using System.Linq;
using GooglePlayGames;
using Heyzap;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MenuServicesTests
{
    [Fact]
    public void SettingsSaveAndApplyVolumeAndQualityAndHighlightTheChosenQuality()
    {
        // A fresh player starts with full volume (1) and high quality, and the High icon is tinted
        // with the selected colour.
        Menu.Start();
        var settings = Stage.Get<GameSettingsController>("Settings");
        Stage.Frames(1);
        var music = Menu.Kept<GameMusicController>("GameMusic");
        Assert.Equal(1f, settings.volumeControl.value);
        Assert.Equal((Color)settings.selectedColor, settings.iconHigh.color);

        // Moving the slider alone changes nothing; SetVolume reads the slider value, saves it and
        // applies it to the kept music source.
        settings.volumeControl.value = 0.4f;
        settings.SetVolume();
        // Quality 0 is the lowest level, so only the Low icon takes the selected colour and Medium
        // and High fall back to the unselected one.
        settings.SetQuality(0);
        Stage.Frames(1);

        Assert.Equal(0.4f, PlayerPrefs.GetFloat("Music Volume"));
        Assert.Equal(0.4f, music.GetComponent<AudioSource>().volume);
        Assert.Equal(0, PlayerPrefs.GetInt("Graphics Quality"));
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.Equal((Color)settings.selectedColor, settings.iconLow.color);
        Assert.Equal((Color)settings.unselectedColor, settings.iconMedium.color);
        Assert.Equal((Color)settings.unselectedColor, settings.iconHigh.color);
    }

    [Fact]
    public void OneMusicPlayerPlaysTheMenuTrackKeepsPlayingAcrossScenesAndPicksBattleTracksAtRandom()
    {
        Menu.Start();
        // The volume is saved before the first frame, so the music object must read 0.5 from the
        // saved values when it starts.
        PlayerPrefs.SetFloat("Music Volume", 0.5f);
        Stage.Frames(1);
        var music = Menu.Kept<GameMusicController>("GameMusic");
        var source = music.GetComponent<AudioSource>();
        // Loading MainMenu a second time must still leave exactly one music controller, the one
        // created first.
        Stage.Load("MainMenu");
        Stage.Frames(1);

        Assert.Same(music, Object.FindObjectsOfType<GameMusicController>().Single());
        Assert.Same(music.mainMenu, source.clip);
        Assert.True(source.isPlaying);
        Assert.Equal(0.5f, source.volume);

        SceneManager.LoadScene("Stage-Plains");
        // Unity's bool conversion is false for a destroyed object, so this shows the music player
        // survived the scene change.
        Assert.True(music);
        // With the seed fixed at 1, twenty random battle picks reach exactly two distinct clips.
        Assert.Equal(2, Enumerable.Range(0, 20).Select(_ => { music.PlayBattleMusic(); return source.clip; }).Distinct().Count());
        music.PlayMenuMusic();
        Assert.Same(music.mainMenu, source.clip);
    }

    /// <summary>
    /// Reads the energy, experience and drop labels in that order, matching the arrays asserted
    /// below.
    /// </summary>
    static string[] Labels(RewardVideoController v) => new[] { v.textRewardEnergy.text, v.textRewardExp.text, v.textRewardDrop.text };

    [Fact]
    public void WatchedVideosGrantEnergyBonusesOrARetryAndTheButtonsFollow()
    {
        Menu.Start();
        var videos = Stage.Get<RewardVideoController>("RewardVideos");
        Stage.Frames(1);
        var ads = Menu.Kept<AdsController>("AdsController");
        Assert.Equal(new[] { "Watch", "Watch", "Watch" }, Labels(videos));
        Assert.Equal((Color)videos.available, videos.buttonRewardExp.color);

        // Once the mediation reports no rewarded video, every button reads "Video Unavailable" and
        // the offline message appears; 90 frames later the energy label reads Watch again.
        MisavikAdsMediation.rewardedVideoLoaded = false;
        Stage.Frames(1);
        Assert.Equal(new[] { "Video Unavailable", "Video Unavailable", "Video Unavailable" }, Labels(videos));
        Assert.Equal("Connect to internet and restart the game!", videos.noInternetConnection.text);
        Stage.Frames(90);
        Assert.Equal("Watch", videos.textRewardEnergy.text);

        // Energy goes from 6 to 7 with the energy video, and the two bonus videos unlock their
        // reward items, so their buttons read "Activated" in the active colour.
        DataManager.SetGameEnergy(6);
        videos.EnergyRewardVideo();
        videos.ExpBonusRewardVideo();
        videos.DropBonusRewardVideo();
        Stage.Frames(1);
        Assert.Equal(7, DataManager.GetGameEnergy());
        Assert.True(DataManager.IsItemUnlocked(DataManager.rewardExpBonus));
        Assert.True(DataManager.IsItemUnlocked(DataManager.rewardPowerPointDropBonus));
        Assert.Equal(new[] { "Energy Full", "Activated", "Activated" }, Labels(videos));
        Assert.Equal((Color)videos.active, videos.buttonRewardExp.color);
        Assert.Contains("+1 Energy", Stage.Texts());

        DataManager.SetCurrentChallengeScene("Stage-Wasteland");
        // The retry reward loads the stored challenge scene and adds 2 energy (7 to 9), and it
        // sets rewardDeactivate.
        ads.SetRewardType(DataManager.rewardRetry);
        Assert.Equal("Stage-Wasteland", Menu.Loaded(ads.ShowRewardVideo));
        Assert.Equal(9, DataManager.GetGameEnergy());
        Assert.True(DataManager.rewardDeactivate);

        // In challenge mode at index 1, the next-challenge reward moves the index to 2, stores
        // Challenge-2, loads its scene and adds 2 more energy (9 to 11).
        DataManager.SetChallengeType(true);
        DataManager.SetChallengeIndex(1);
        ads.SetRewardType(DataManager.rewardNextChallenge);
        Assert.Equal("Stage-Plains", Menu.Loaded(ads.ShowRewardVideo));
        Assert.Equal("Challenge-2", DataManager.GetCurrentChallengeLevel());
        Assert.Equal(2, DataManager.GetChallengeIndex());
        Assert.Equal(11, DataManager.GetGameEnergy());
        // Challenge-2 is the last in the data: there is no next one to store or load.
        Assert.Null(Menu.Loaded(ads.ShowRewardVideo));
        Assert.Equal("Challenge-2", DataManager.GetCurrentChallengeLevel());
        Assert.Equal(2, DataManager.GetChallengeIndex());
        Stage.Frames(1);
        Assert.Contains("+2 Energy Ad Reward", Stage.Texts());
        // No exception was raised, not even by the call past the last challenge.
        Assert.Null(Engine.lastException);
    }

    [Fact]
    public void AnUnwatchedVideoGrantsNothing()
    {
        Menu.Start();
        var videos = Stage.Get<RewardVideoController>("RewardVideos");
        Stage.Frames(1);
        var ads = Menu.Kept<AdsController>("AdsController");
        // When the video is not watched to the end, none of the five rewards is granted: energy
        // stays at 0, both bonuses stay locked, no scene loads and every button still reads Watch.
        MisavikAdsMediation.watchRewardedVideos = false;

        videos.EnergyRewardVideo();
        videos.ExpBonusRewardVideo();
        videos.DropBonusRewardVideo();
        ads.SetRewardType(DataManager.rewardRetry);
        string loaded = Menu.Loaded(ads.ShowRewardVideo);
        Stage.Frames(1);

        Assert.Null(loaded);
        Assert.Equal(0, DataManager.GetGameEnergy());
        Assert.False(DataManager.IsItemUnlocked(DataManager.rewardExpBonus));
        Assert.False(DataManager.IsItemUnlocked(DataManager.rewardPowerPointDropBonus));
        Assert.Equal(new[] { "Watch", "Watch", "Watch" }, Labels(videos));
    }

    [Fact]
    public void AnInterstitialShowsOnlyFromTheThirdTurnAndThenTheCountStartsAgain()
    {
        Menu.Start();
        Stage.Frames(1);
        var ads = Menu.Kept<AdsController>("AdsController");

        // Turns 1 and 2 leave the fetched interstitial loaded; on turn 3 ShowAds shows it, which
        // clears interstitialLoaded.
        for (int turn = 1; turn <= 3; turn++)
        {
            ads.GetAds();
            ads.ShowAds();
            Assert.Equal(turn < 3, MisavikAdsMediation.interstitialLoaded);
        }
        // The turn count resets to 0 after showing, and the next GetAds counts 1 and fetches
        // again.
        Assert.Equal(0, ads.AdTurn());
        ads.GetAds();
        Assert.Equal(1, ads.AdTurn());
        Assert.True(MisavikAdsMediation.interstitialLoaded);
    }

    /// <summary>The menu, with the player signed out before its first frame (the sign-in at its start undone).</summary>
    static GooglePlayServicesController SignedOut(bool failSignIn)
    {
        // Menu.Start signs the player in, so the sign-out has to happen before the first frame for
        // the controller to see a signed-out user.
        Menu.Start();
        PlayGamesPlatform.Instance.user.authenticated = false;
        PlayGamesPlatform.Instance.user.failSignIn = failSignIn;
        Stage.Frames(1);
        return Stage.Get<GooglePlayServicesController>("PlayGames");
    }

    [Fact]
    public void PlayGamesSignsInShowsTheBoardsPostsTheHighscoreAndUnlocksAchievements()
    {
        var playGames = SignedOut(false);
        var platform = PlayGamesPlatform.Instance;
        Assert.True(playGames.buttonLogin.activeSelf);
        // When sign-in does not fail, opening achievements while signed out still posts the saved
        // highscore (9001) to the leaderboard and records the Achievements screen.
        DataManager.SetHighscore(9001);

        playGames.ShowAchievementUI();
        Assert.Equal(9001, platform.scores[GooglePlayServicesController.leaderboardsID]);
        Assert.Equal(new[] { "Achievements" }, platform.screensShown);

        // After a successful login the login button hides and "Success" appears on the next frame.
        playGames.GPGLogin();
        Stage.Frames(1);
        Assert.False(playGames.buttonLogin.activeSelf);
        Assert.Contains("Success", Stage.Texts());
        playGames.ShowLeaderboardsUI();
        Assert.Equal("Leaderboard " + GooglePlayServicesController.leaderboardsID, platform.screensShown.Last());
        // PostScore replaces the posted score, and UnlockAchievement reports full progress (100.0)
        // and also records the item as unlocked locally.
        GooglePlayServicesController.PostScore(12345);
        Assert.Equal(12345, platform.scores[GooglePlayServicesController.leaderboardsID]);
        GooglePlayServicesController.UnlockAchievement("Power Over 9000");
        Assert.Equal(100.0, platform.achievements["Power Over 9000"]);
        Assert.True(DataManager.IsItemUnlocked("Power Over 9000"));
    }

    [Fact]
    public void AFailedSignInShowsFailedToLoginAndOpensNoBoard()
    {
        // If sign-in fails, neither board opens, no score is posted, the button stays visible and
        // the status reads "Failed to login".
        var playGames = SignedOut(true);

        playGames.GPGLogin();
        playGames.ShowLeaderboardsUI();
        playGames.ShowAchievementUI();

        Assert.Equal("Failed to login", playGames.loginStatus.text);
        Assert.True(playGames.buttonLogin.activeSelf);
        Assert.Empty(PlayGamesPlatform.Instance.screensShown);
        Assert.Empty(PlayGamesPlatform.Instance.scores);
    }

    [Fact]
    public void AnAchievementUnlockedOfflinePromptsToLoginOnce()
    {
        SignedOut(true);

        // Unlocking offline still records the item locally, sends nothing to the platform and
        // shows exactly one login prompt for the two attempts.
        GooglePlayServicesController.UnlockAchievement("Power Over 9000");
        GooglePlayServicesController.UnlockAchievement("Power Over 9000");
        Stage.Frames(1);

        Assert.Single(Stage.Texts(), "Login to unlock achievement!");
        Assert.True(DataManager.IsItemUnlocked("Power Over 9000"));
        Assert.Empty(PlayGamesPlatform.Instance.achievements);
    }

    [Fact]
    public void SharingTakesAScreenshotAndSendsAShareIntentWithTheText()
    {
        Menu.Start();
        // The old screenshot is deleted first, so the File.Exists check below can only pass on a
        // new capture.
        string screenshot = Application.persistentDataPath + "/screenshot.png";
        File.Delete(screenshot);
        var calls = AndroidJavaObject.calls;

        var share = Stage.Get<ScreenshotShare>("Share");
        share.ShareScreenshotWithText();
        Assert.Empty(calls); // the capture is written at the frame's end, and the share waits for it
        // A single frame is enough for the capture to be written and for the whole share intent to
        // be built.
        Stage.Frames();

        Assert.True(File.Exists(screenshot));
        Assert.Contains("android.net.Uri.parse(file://" + screenshot + ")", calls);
        Assert.Contains("android.content.Intent.putExtra(android.content.Intent.EXTRA_STREAM, android.net.Uri.parse)", calls);
        Assert.Contains(calls, c => c.StartsWith("android.content.Intent.putExtra(android.content.Intent.EXTRA_TEXT, Check out my"));
        // Starting the chooser activity must be the last Java call, after the URI and both extras
        // are set.
        Assert.Equal("com.unity3d.player.UnityPlayer.currentActivity.startActivity(android.content.Intent.createChooser)", calls.Last());

        calls.Clear();
        share.ShareGame();
        Stage.Frames();
        // The game share text carries the store id built from the bundle identifier.
        Assert.Contains(calls, c => c.Contains("EXTRA_TEXT") && c.Contains("id=" + Application.bundleIdentifier));
    }

    [Fact]
    public void TheNewsPanelHidesWhenNoFeedButtonIsEnabled()
    {
        Menu.Start();
        var news = Stage.Get<WelleNexNewsController>("News");
        Stage.Frames(1);
        // The news panel stays hidden at first and is shown after 16 more frames.
        Assert.False(news.newsPanel.activeSelf);
        Stage.Frames(16);
        Assert.True(news.newsPanel.activeSelf);

        // One enabled feed button keeps the panel shown; once every button is disabled, the panel
        // hides within 31 frames.
        foreach (var feed in news.feeds.Skip(1)) feed.GetComponent<Button>().enabled = false;
        Stage.Frames(31);
        Assert.True(news.newsPanel.activeSelf);
        news.feeds[0].GetComponent<Button>().enabled = false;
        Stage.Frames(31);
        Assert.False(news.newsPanel.activeSelf);
    }

    [Fact]
    public void AnalyticsLogsThePlayerLevelAndTotalPlayTimeOnce()
    {
        Menu.Start();
        // 3725 seconds is 1 h 2 min 5 s, which is logged as 01:02:05, one entry only, after 30
        // frames.
        DataManager.SetStat(DataManager.level, 3);
        DataManager.SetStat(TotalGameTime.totalGameTime, 3725);
        Stage.Frames(30);
        var analytics = Stage.Get<GoogleAnalytics>("Analytics");

        Assert.Equal(new[] { "Player: Rice - Level: 3 - Time: 01:02:05" }, analytics.screensLogged);
        // Those 30 frames add about one second to the saved play time, consistent with the 30 FPS
        // the counter test reads.
        Assert.InRange(DataManager.GetStat(TotalGameTime.totalGameTime), 3725.9f, 3726.1f);
    }

    [Fact]
    public void TheFrameCounterShowsFramesPerSecondTheMenuCameraDriftsAndAKeptObjectOutlivesTheScene()
    {
        Menu.Start();
        var fps = Stage.Get<FramerateCounter>("FramerateCounter");
        var camera = Stage.Get<MainMenuCamera>("Menu Camera");
        var kept = Stage.Get<DontDestroyOnLoad>("Analytics");
        Vector3 start = camera.transform.position;
        Stage.Frames(1);
        // The counter reads 0 after the first frame and 30 after 60 more frames.
        Assert.Equal("FPS: 0", fps.fpsCounterText.text);
        Stage.Frames(60);

        Assert.Equal("FPS: 30", fps.fpsCounterText.text);
        // The camera must move away from its start, but by no more than 3 units over those frames.
        Assert.InRange((camera.transform.position - start).magnitude, 0.01f, 3f);
        // Reloading the menu destroys the scene's camera, while the DontDestroyOnLoad object on
        // Analytics survives.
        SceneManager.LoadScene("MainMenu");
        Assert.True(kept);
        Assert.False(camera);
    }
}
