// The scenes' objects, built by the host on each scene load as the scene files would hold them
// (scenes are not files here): the inspector's values are chosen once below, art is blank. The
// tests build their scenes through this class too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>The objects the scene building made, by name, active or not, as a button's On Click references them.</summary>
    public static readonly Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();

    /// <summary>The colours the inspector gives a locked or unselected element and a chosen one.</summary>
    static readonly Color32 dim = new Color32(90, 90, 90, 255), highlight = new Color32(255, 200, 0, 255);

    /// <summary>The sagas and the challenge that completes each.</summary>
    static readonly (string name, int lastChallenge, string line1, string line2)[] sagas =
        { ("Saga-1", 1, "First", "Saga"), ("Saga-2", 2, "Second", "Saga") };

    /// <summary>Each ability slot by its prefabs' name prefix, with a row's cost in PP and the level that unlocks it.</summary>
    static readonly Dictionary<string, (string slot, int cost, int level)> abilities = new Dictionary<string, (string, int, int)>
    {
        ["Combo"] = (DataManager.comboAttack, 1, 1), ["Rush"] = (DataManager.rushAttack, 2, 5), ["Avoid"] = (DataManager.teleportAttack, 2, 4),
        ["Small"] = (DataManager.smallBlast, 1, 2), ["Big"] = (DataManager.bigBlast, 2, 6),
    };

    /// <summary>The root objects the scene holds: the menu with its kept objects, the challenge list, or a battle stage.</summary>
    public static void Build(string sceneName)
    {
        objects.Clear();
        if (sceneName == "MainMenu") MainMenu();
        else if (sceneName == "ModeSelection") ModeSelection();
        else
        {
            new GameObject("GameController") { tag = "GameController" }.AddComponent<StageController>();
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraController>();
            new GameObject("Audio Listener") { tag = "AudioListner" };
            // The end and pause screens' buttons.
            Make<UIController>("UIController");
        }
    }

    static void MainMenu()
    {
        // The scene's music player destroys itself when the one kept from an earlier load is there.
        Make<GameMusicController>("GameMusic", music =>
        {
            music.gameObject.AddComponent<AudioSource>();
            music.mainMenu = new AudioClip { name = "Menu Theme" };
            music.battleMusic = new[] { new AudioClip { name = "Battle Theme 1" }, new AudioClip { name = "Battle Theme 2" } };
        }, tag: "GameMusic");
        if (GameObject.FindWithTag("AdsController") == null)
        {
            Make<AdsController>("AdsController", tag: "AdsController");
            Make<GoogleAnalytics>("Analytics", analytics =>
            {
                analytics.gameObject.AddComponent<AnalyticsScreenTracker>();
                analytics.gameObject.AddComponent<TotalGameTime>();
                analytics.gameObject.AddComponent<DontDestroyOnLoad>();
            });
        }
        // First: its start sets up a new player, whose character the screens below read.
        Make<UIController>("UIController");

        string[] characters = Prefabs("Characters/Player Characters").ToArray();
        Make<CharacterSelection>("CharacterSelection", selection =>
        {
            selection.disabledColor = dim;
            selection.characterButtons = characters.Select(c => Part<Image>("Button-" + c, selection.transform)).ToArray();
            selection.characterAvatars = characters.Select(c => Part<Transform>(c, selection.transform).gameObject).ToArray();
        });
        Make<RewardVideoController>("RewardVideos", videos =>
        {
            videos.available = new Color32(0, 200, 0, 255);
            videos.active = new Color32(0, 120, 255, 255);
            videos.unavailable = dim;
        });

        SagaSelection previous = null;
        foreach (var saga in sagas)
            previous = Make<SagaSelection>(saga.name, s =>
            {
                s.parent = previous?.gameObject;
                s.requiredChallengeToComplete = saga.lastChallenge;
                s.sagaNameLine1 = saga.line1;
                s.sagaNameLine2 = saga.line2;
                s.textSagaName.text = saga.line1 + "\n" + saga.line2;
                s.icons = new[] { "Locked", "Unlocked", "Completed" }.Select(icon => new Sprite { name = icon }).ToArray();
                s.colorIsLocked = dim;
                s.colorIsUnlocked = new Color32(255, 255, 255, 255);
                s.colorIsCompleted = highlight;
            });

        Customization();

        Make<GameSettingsController>("Settings", settings =>
        {
            settings.selectedColor = highlight;
            settings.unselectedColor = dim;
        });
        Make<GooglePlayServicesController>("PlayGames");
        Make<ScreenshotShare>("Share");
        Make<WelleNexNewsController>("News", news =>
        {
            Part<Text>("News Title", news.newsPanel.transform).text = "News";
            foreach (var feed in news.feeds) feed.AddComponent<Button>();
        });
        Make<FramerateCounter>("FramerateCounter");
        Make<MainMenuCamera>("Menu Camera", c => c.gameObject.AddComponent<Camera>(), tag: "MainCamera");
    }

    /// <summary>
    /// The customization screen: its tabs, the stat rows, an ability row for each attack prefab in its
    /// slot and the tree of the character's forms. The canvas wakes them together, since each looks
    /// the others up.
    /// </summary>
    static void Customization()
    {
        var canvas = new GameObject("Customization");
        canvas.SetActive(false);
        string[] tabs = { "Stats", "StatUpgrades", "Abilities", "Transformations" };
        var ui = Make<UICharacterCustomization>("CustomizationController", c =>
        {
            c.buttonActiveColor = highlight;
            c.buttonUnactiveColor = dim;
            c.panels = tabs.Select(tab => Part<Transform>("Panel-" + tab, c.transform).gameObject).ToArray();
            c.panelButtons = tabs.Select(tab => Part<Button>("Tab-" + tab, c.transform)).ToArray();
        }, canvas.transform);
        Transform Panel(string tab) => ui.panels[Array.IndexOf(tabs, tab)].transform;

        foreach (var (stat, level) in new[] { ("Base Power Level", 1), ("Full Power Level", 1), ("Luck", 2), ("Speed", 2) })
            Make<StatUpgrade>(stat, s =>
            {
                s.gameObject.AddComponent<Image>();
                s.statName = stat;
                s.statRank = 1;
                s.statValue = 1;
                s.statCost = 1;
                s.requredLevelToUnlock = level;
                s._colorLocked = dim;
                s._colorUnlocked = new Color32(255, 255, 255, 255);
                s.activeStar = highlight;
                s.unactiveStar = dim;
            }, Panel("StatUpgrades"), "StatUpgrade");

        foreach (string folder in new[] { "PhysicalAttacks/Player", "EnergyAttacks/Player" })
            foreach (string attack in Prefabs(folder))
            {
                var (slot, cost, level) = abilities[attack.Split(" - ")[0]];
                Make<AbilityUpgrade>(attack, a =>
                {
                    a.abilityType = slot;
                    a.isEnergyAttack = folder.StartsWith("Energy");
                    a.ability = Resources.Load(folder + "/" + attack) as GameObject;
                    a.abilityCost = cost;
                    a.requiredLevelToUnlock = level;
                    a._lockedColor = dim;
                    a.panels[0].AddComponent<Image>();
                }, Panel("Abilities"));
            }

        // Forms are named "N - Name", N their tree level; each is the parent of the next level's forms.
        string forms = "Characters/Player Characters/Transformations-" + DataManager.GetCharacter();
        var tree = new List<TransformationUpgrade>();
        foreach (string form in Prefabs(forms).Reverse())
        {
            int level = int.Parse(form.Split(" - ")[0]);
            Transform group = (objects.GetValueOrDefault("Tree-" + level) ?? Part<Transform>("Tree-" + level, Panel("Transformations")).gameObject).transform;
            tree.Add(Make<TransformationUpgrade>(form, t =>
            {
                t.transformation = (Resources.Load(forms + "/" + form) as GameObject).GetComponent<TransformationAbility>();
                t.transformationLevel = level;
                t.transformationCost = 3;
                t.requiredLevelToUnlock = 1 + 2 * level;
                t._lockedColor = dim;
                t.children = tree.Where(child => child.transformationLevel == level + 1).ToList();
                t.panelLocked.AddComponent<Image>();
            }, group));
        }
        canvas.SetActive(true);
    }

    /// <summary>The stored saga's challenge list, the button to the next saga, and the way back to the menu.</summary>
    static void ModeSelection()
    {
        Make<UIController>("UIController");
        string saga = DataManager.GetSaga();
        var list = Make<ChallengeListSavePosition>(saga, l =>
        {
            l.sagaName = saga;
            l.thisScrollRect = l.gameObject.AddComponent<ScrollRect>();
        });

        // One button a challenge, named as its resource; side challenges hang under their main one.
        foreach (string challenge in Prefabs("Challenges").OrderBy(n => n.Length))
        {
            string[] numbers = challenge.Split('-');
            Make<ChallengeSelect>(challenge, select =>
            {
                select.challengeIndex = int.Parse(numbers.Last());
                select.isMainChallenge = numbers.Length == 2;
                select.parent = select.isMainChallenge ? null : objects["Challenge-" + numbers[1]];
                select.completedChallengeColor = new Color(1, 0.8f, 0);
                select.uncompletedChallengeColor = Color.white;
                select.challangeInfoPanel = Resources.Load("UI/UI-ChallengeInfoPanel") as GameObject;
            }, list.transform);
        }

        int index = Array.FindIndex(sagas, s => s.name == saga);
        if (index >= 0 && index + 1 < sagas.Length)
            Make<NextSagaSelect>("NextSaga", next =>
            {
                next.lastChallenge = objects["Challenge-" + sagas[index].lastChallenge].GetComponent<ChallengeSelect>();
                next.buttonNextSaga.name = sagas[index + 1].name;
                next.buttonNextSaga.AddComponent<Text>().text = "Next Saga";
                objects[sagas[index + 1].name] = next.buttonNextSaga;
            });
    }

    /// <summary>The names of the prefabs in a Resources folder (none where there is no such folder).</summary>
    static IEnumerable<string> Prefabs(string folder)
    {
        string path = Path.Combine(AppContext.BaseDirectory, "Resources", folder);
        return Directory.Exists(path) ? Directory.GetFiles(path, "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n) : new string[0];
    }

    /// <summary>
    /// A scene object with the component T. Its empty UI and object fields get parts of their own,
    /// children named "&lt;name&gt; &lt;field&gt;" (five for an array); <paramref name="init"/> sets the rest of
    /// what the inspector holds; then it is activated, so that it wakes with its fields set, as in a scene.
    /// </summary>
    public static T Make<T>(string name, Action<T> init = null, Transform parent = null, string tag = "Untagged") where T : Component
    {
        var go = new GameObject(name) { tag = tag };
        go.SetActive(false);
        go.transform.parent = parent;
        objects[name] = go;
        T component = go.AddComponent<T>();
        foreach (var field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
            if (field.GetValue(component) != null || !(type == typeof(GameObject) || typeof(Graphic).IsAssignableFrom(type) || typeof(Selectable).IsAssignableFrom(type))) continue;
            if (!field.FieldType.IsArray) field.SetValue(component, Part(type, name + " " + field.Name, go.transform));
            else
            {
                var array = Array.CreateInstance(type, 5);
                for (int i = 0; i < array.Length; i++) array.SetValue(Part(type, name + " " + field.Name + i, go.transform), i);
                field.SetValue(component, array);
            }
        }
        init?.Invoke(component);
        go.SetActive(true);
        return component;
    }

    static T Part<T>(string name, Transform parent) where T : Component => (T)Part(typeof(T), name, parent);

    /// <summary>A part of a scene object: a child with the component (a GameObject alone for GameObject); a button has an outline.</summary>
    static object Part(Type type, string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        objects[name] = go;
        if (type == typeof(GameObject)) return go;
        if (type == typeof(Button)) go.AddComponent<Outline>();
        return type == typeof(Transform) ? go.transform : go.AddComponent(type);
    }
}
