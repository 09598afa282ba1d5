using System;
using System.Linq;
using System.Reflection;
using GooglePlayGames;
using Heyzap;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Builds scene objects as a scene would hold them, for the tests.</summary>
public static class Stage
{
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

    /// <summary>
    /// Adds T to a new object, fills its empty UI and object fields with new objects (arrays get
    /// <paramref name="arrayLength"/> of them), lets <paramref name="init"/> set the rest, then
    /// activates it so that Awake runs after the fields are set, as in a scene.
    /// </summary>
    public static T Make<T>(string name = null, Action<T> init = null, string tag = "Untagged", int arrayLength = 5) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name) { tag = tag };
        go.SetActive(false);
        T component = go.AddComponent<T>();
        foreach (var field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
            if (field.GetValue(component) != null || !(type == typeof(GameObject) || typeof(Graphic).IsAssignableFrom(type) || typeof(Selectable).IsAssignableFrom(type))) continue;
            if (field.FieldType.IsArray)
            {
                var array = Array.CreateInstance(type, arrayLength);
                for (int i = 0; i < arrayLength; i++) array.SetValue(Part(type, field.Name + i), i);
                field.SetValue(component, array);
            }
            else field.SetValue(component, Part(type, field.Name));
        }
        init?.Invoke(component);
        go.SetActive(true);
        return component;
    }

    static object Part(Type type, string name)
    {
        var go = new GameObject(name);
        if (type == typeof(GameObject)) return go;
        if (type == typeof(Button)) go.AddComponent<Outline>();
        return go.AddComponent(type);
    }

    public static void Frames(int count = 1) => Engine.RunFrames(count);

    /// <summary>The texts of the active UI, as the screen shows them.</summary>
    public static string[] Texts() => UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled).Select(t => t.text).ToArray();
}
