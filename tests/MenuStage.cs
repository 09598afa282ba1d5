using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>The menu screens' objects, built as their scenes hold them, for the menu tests.</summary>
static class Menu
{
    /// <summary>A fresh start with the menu scene's UIController (first-run setup, signed in).</summary>
    public static void Start()
    {
        Stage.Fresh();
        Stage.Make<UIController>();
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

    /// <summary>A challenge button named as its level: "Challenge-N", or "Challenge-N-M" under its parent.</summary>
    public static ChallengeSelect Challenge(int index, ChallengeSelect parent = null) =>
        Stage.Make<ChallengeSelect>((parent ? parent.name : "Challenge") + "-" + index, c =>
        {
            c.challengeIndex = index;
            c.parent = parent ? parent.gameObject : null;
            c.isMainChallenge = !parent;
            c.completedChallengeColor = Color.blue;
            c.uncompletedChallengeColor = Color.red;
            c.challangeInfoPanel = Resources.Load("UI/UI-ChallengeInfoPanel") as GameObject;
        });

    public static UIChallengeInfoPanel Panel() => Object.FindObjectsOfType<UIChallengeInfoPanel>().Single();

    public static GameMusicController Music() => Stage.Make<GameMusicController>("GameMusic", m =>
    {
        m.gameObject.AddComponent<AudioSource>();
        m.mainMenu = new AudioClip { name = "Menu" };
        m.battleMusic = new[] { new AudioClip { name = "Battle-1" }, new AudioClip { name = "Battle-2" } };
    }, "GameMusic");

    public static AdsController Ads() => Stage.Make<AdsController>("AdsController", tag: "AdsController");

    public static GameObject Hint => Resources.Load("UI/UI-HintWindow") as GameObject;

    /// <summary>
    /// The customization screen: the controller and the rows that <paramref name="rows"/> adds are woken
    /// together when the canvas turns on, as a scene's objects are, since each looks the other up.
    /// </summary>
    public static UICharacterCustomization Customization(Action<Transform> rows = null)
    {
        var canvas = new GameObject("Canvas");
        canvas.SetActive(false);
        var ui = Under<UICharacterCustomization>(canvas.transform, "CustomizationController");
        rows?.Invoke(canvas.transform);
        canvas.SetActive(true);
        return ui;
    }

    public static StatUpgrade Stat(Transform canvas, string statName, int cost, int level) =>
        Under<StatUpgrade>(canvas, statName, s =>
        {
            s.gameObject.AddComponent<Image>();
            s.statName = statName;
            s.statRank = 1;
            s.statValue = 1;
            s.statCost = cost;
            s.requredLevelToUnlock = level;
            s.activeStar = Color.white;
            s.unactiveStar = Color.black;
        }, "StatUpgrade");

    public static AbilityUpgrade Ability(string type, string ability, int cost, int level) =>
        Stage.Make<AbilityUpgrade>(ability, a =>
        {
            a.abilityType = type;
            a.ability = Resources.Load("PhysicalAttacks/Player/" + ability) as GameObject;
            a.abilityCost = cost;
            a.requiredLevelToUnlock = level;
            a.panels[0].AddComponent<Image>();
        }, arrayLength: 4);

    /// <summary>A node of the transformation tree, under the group of its tree level; the form itself is a prefab, off the scene.</summary>
    public static TransformationUpgrade Form(string form, int level, int cost, params TransformationUpgrade[] children)
    {
        var transformation = new GameObject(form);
        transformation.SetActive(false);
        GameObject group = GameObject.Find("Tree-" + level) ?? new GameObject("Tree-" + level);
        return Stage.Make<TransformationUpgrade>(form, t =>
        {
            t.transform.parent = group.transform;
            t.transformation = transformation.AddComponent<TransformationAbility>();
            t.transformationLevel = level;
            t.transformationCost = cost;
            t.requiredLevelToUnlock = 2;
            t.children = children.ToList();
            t.panelLocked.AddComponent<Image>();
        });
    }

    static T Under<T>(Transform parent, string name, Action<T> init = null, string tag = "Untagged") where T : Component =>
        Stage.Make<T>(name, c => { c.transform.parent = parent; init?.Invoke(c); }, tag);
}
