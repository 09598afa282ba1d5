using System.Linq;
using GooglePlayGames;
using Heyzap;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The scenes as the program builds them, and the engine's frames, for the tests.</summary>
public static class Stage
{
    static Stage() => SceneManager.sceneLoaded += (scene, mode) => Scenes.Build(scene.name);

    /// <summary>A fresh start: no objects, no saved values, seeded random, stand-ins back to their defaults.</summary>
    public static void Fresh(int seed = 1)
    {
        Engine.ResetAll(seed);
        MisavikAdsMediation.watchRewardedVideos = true;
        MisavikAdsMediation.interstitialLoaded = MisavikAdsMediation.rewardedVideoLoaded = false;
        PlayGamesPlatform.Instance.user.failSignIn = false;
        PlayGamesPlatform.Instance.user.authenticated = false;
        PlayGamesPlatform.Instance.scores.Clear();
        PlayGamesPlatform.Instance.achievements.Clear();
        PlayGamesPlatform.Instance.screensShown.Clear();
        AndroidJavaObject.calls.Clear();
        foreach (var axis in new[] { "Horizontal", "Vertical" }) CrossPlatformInputManager.SetAxis(axis, 0);
        StageController.gameOver = StageController.triggerEvent = StageController.triggerEventDisable = false;
        CameraController.eventTarget = null;
        DataManager.rewardDeactivate = false;
    }

    /// <summary>Loads a scene with its objects as the host builds them (Scenes.Build).</summary>
    public static void Load(string scene) => SceneManager.LoadScene(scene);

    /// <summary>The component of an object the scene building made, active or not, by the object's name.</summary>
    public static T Get<T>(string name) => Scenes.objects[name].GetComponent<T>();

    public static void Frames(int count = 1) => Engine.RunFrames(count);

    /// <summary>Frames as the host runs them, the clips' events sent as it plays them.</summary>
    public static void Played(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Program.PlayClips();
            Engine.RunFrame();
        }
    }

    /// <summary>Presses a button as the host's tap does, if one of that name is shown; false where none is.</summary>
    public static bool Press(string name)
    {
        Button button = Program.ButtonsShown().FirstOrDefault(b => b.name == name);
        button?.onClick.Invoke();
        return button is not null;
    }

    /// <summary>The texts of the active UI, as the screen shows them.</summary>
    public static string[] Texts() => UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled).Select(t => t.text).ToArray();
}
