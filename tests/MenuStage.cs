using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>The menu scenes as the host builds them, for the menu tests.</summary>
static class Menu
{
    /// <summary>A fresh start in the menu scene, whose UIController sets up a new player (signed in).</summary>
    public static void Start()
    {
        Stage.Fresh();
        Stage.Load("MainMenu");
    }

    public static float PP => DataManager.GetStat(DataManager.powerPoints);

    public static void SetPP(float pp)
    {
        DataManager.SetStat(DataManager.powerPoints, pp);
        DataManager.SetStat(DataManager.powerPointsPool, pp);
    }

    /// <summary>The scene that <paramref name="tap"/> loads, or null.</summary>
    public static string Loaded(Action tap)
    {
        string loaded = null;
        Action<Scene, LoadSceneMode> seen = (scene, mode) => loaded = scene.name;
        SceneManager.sceneLoaded += seen;
        try { tap(); } finally { SceneManager.sceneLoaded -= seen; }
        return loaded;
    }

    /// <summary>After a frame of the menu (its kept objects start), the saga's challenge list and its first frame.</summary>
    public static void ChallengeList(string saga = "Saga-1")
    {
        Stage.Frames(1);
        DataManager.SetSaga(saga);
        Stage.Load("ModeSelection");
        Stage.Frames(1);
    }

    public static ChallengeSelect Challenge(string name) => Stage.Get<ChallengeSelect>(name);

    public static UIChallengeInfoPanel Panel() => Object.FindObjectsOfType<UIChallengeInfoPanel>().Single();

    public static T Kept<T>(string tag) => GameObject.FindWithTag(tag).GetComponent<T>();

    public static GameObject Hint => Resources.Load("UI/UI-HintWindow") as GameObject;

    /// <summary>After a frame of the menu (the screen opens on its first tab), another tab opened by its button, and a frame.</summary>
    public static void Tab(string tab)
    {
        Stage.Frames(1);
        Stage.Press("Tab-" + tab);
        Stage.Frames(1);
    }
}
