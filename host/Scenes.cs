// The scenes' objects, built by the host on each scene load as the scene files would hold them
// (scenes are not files here): the inspector's values are chosen once below, with each button's
// On Click, art is blank. The tests build their scenes through this class too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>The objects the scene building made, by name, active or not.</summary>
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
            var stage = new GameObject("GameController") { tag = "GameController" }.AddComponent<StageController>();
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraController>();
            new GameObject("Audio Listener") { tag = "AudioListner" };
            // The stage's buttons: a video for a retry or for the next challenge, hidden until the stage
            // ends, and back to the menu with its music. The ads and the music are the objects kept from the menu.
            AdsController Ads() => GameObject.FindWithTag("AdsController").GetComponent<AdsController>();
            Make<UIController>("UIController", ui =>
            {
                Wire(stage.buttonRetry = Part("Button-Retry", ui.transform), () => Ads().SetRewardType(DataManager.rewardRetry), () => Ads().ShowRewardVideo());
                Wire(stage.buttonNextChallenge = Part("Button-NextChallenge", ui.transform), () => Ads().SetRewardType(DataManager.rewardNextChallenge), () => Ads().ShowRewardVideo());
                stage.buttonRetry.SetActive(false);
                stage.buttonNextChallenge.SetActive(false);
                Wire(Part("Button-Menu", ui.transform), () => GameObject.FindWithTag("GameMusic").GetComponent<GameMusicController>().PlayMenuMusic(),
                    () => ui.LoadLevel("MainMenu"));
            });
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
            foreach (Image button in selection.characterButtons) Wire(button.gameObject, () => selection.SetCharacter(button.name.Substring("Button-".Length)));
            selection.characterAvatars = characters.Select(c => Part<Transform>(c, selection.transform).gameObject).ToArray();
        });
        Make<RewardVideoController>("RewardVideos", videos =>
        {
            videos.available = new Color32(0, 200, 0, 255);
            videos.active = new Color32(0, 120, 255, 255);
            videos.unavailable = dim;
            Wire(videos.buttonRewardEnergy.gameObject, videos.EnergyRewardVideo);
            Wire(videos.buttonRewardExp.gameObject, videos.ExpBonusRewardVideo);
            Wire(videos.buttonRewardDrop.gameObject, videos.DropBonusRewardVideo);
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
                Wire(s.gameObject, () => s.SelectSaga(s.gameObject));
            });

        Customization();

        Make<GameSettingsController>("Settings", settings =>
        {
            settings.selectedColor = highlight;
            settings.unselectedColor = dim;
            settings.volumeControl.onValueChanged.AddListener(value => settings.SetVolume());
            Wire(settings.iconLow.gameObject, () => settings.SetQuality(0));
            Wire(settings.iconMedium.gameObject, () => settings.SetQuality(1));
            Wire(settings.iconHigh.gameObject, () => settings.SetQuality(2));
        });
        Make<GooglePlayServicesController>("PlayGames", playGames =>
        {
            Wire(playGames.buttonLogin, playGames.GPGLogin);
            Wire(Part("Button-Leaderboards", playGames.transform), playGames.ShowLeaderboardsUI);
            Wire(Part("Button-Achievements", playGames.transform), playGames.ShowAchievementUI);
        });
        Make<ScreenshotShare>("Share", share =>
        {
            Wire(Part("Button-ShareScreenshot", share.transform), share.ShareScreenshotWithText);
            Wire(Part("Button-ShareGame", share.transform), share.ShareGame);
        });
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
    /// the others up. A row's buttons are in the panel that its script shows when they can be pressed;
    /// a locked row's button opens the hint window.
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
            for (int i = 0; i < tabs.Length; i++)
            {
                GameObject panel = c.panels[i];
                Button tab = c.panelButtons[i];
                Wire(tab.gameObject, () => c.OpenPanel(panel), () => c.ActivateButton(tab));
            }
        }, canvas.transform);
        var hintWindow = Resources.Load("UI/UI-HintWindow") as GameObject;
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
                foreach (Component part in new Component[] { s.ButtonAdd, s.ButtonRemove, s.notEnoughPP.transform }) part.transform.parent = s.unlocked.transform;
                Wire(s.ButtonAdd.gameObject, s.AddLevel, ui.CalculateStatUpgrades);
                Wire(s.ButtonRemove.gameObject, s.RemoveLevel, ui.CalculateStatUpgrades);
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
                    // 0 equip, 1 equiped, 2 unequip, 3 not enough PP.
                    string[] buttons = { "Equip", "Equiped", "Unequip", "Not Enough PP" };
                    for (int i = 0; i < buttons.Length; i++)
                    {
                        a.buttons[i].name = attack + " " + buttons[i];
                        a.buttons[i].transform.parent = a.panels[1].transform;
                    }
                    Wire(a.buttons[0], a.Equip);
                    Wire(a.buttons[2], a.Unequip);
                    Wire(Part(attack + " Hint", a.panels[0].transform), () => a.UpenHint(hintWindow));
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
                t.panelLocked.transform.parent = t.panelUnlocked.transform.parent = t.panelUpgrade.transform;
                foreach (GameObject button in new[] { t.buttonEquip, t.buttonUnequip, t.buttonEquiped, t.buttonNotEnoughPP })
                    button.transform.parent = t.panelUnlocked.transform;
                Wire(t.buttonEquip, t.Equip);
                Wire(t.buttonUnequip, t.Unequip);
                Wire(Part(form + " Hint", t.panelLocked.transform), () => t.UpenHint(hintWindow));
            }, group));
        }
        canvas.SetActive(true);
    }

    /// <summary>The stored saga's challenge list, the button to the next saga, and the way back to the menu.</summary>
    static void ModeSelection()
    {
        var ui = Make<UIController>("UIController", u => Wire(Part("Button-Back", u.transform), () => u.LoadLevel("MainMenu")));
        string saga = DataManager.GetSaga();
        var list = Make<ChallengeListSavePosition>(saga, l =>
        {
            l.sagaName = saga;
            l.thisScrollRect = l.gameObject.AddComponent<ScrollRect>();
            l.thisScrollRect.onValueChanged.AddListener(position => l.SavePosition());
        });

        // One button a challenge, named as its resource; side challenges hang under their main one. The
        // saga's list holds the main challenges after the previous saga's last one, up to its own last one.
        int index = Array.FindIndex(sagas, s => s.name == saga);
        foreach (string challenge in Prefabs("Challenges").OrderBy(n => n.Length))
        {
            string[] numbers = challenge.Split('-');
            int main = int.Parse(numbers[1]);
            if (main > sagas[index].lastChallenge || index > 0 && main <= sagas[index - 1].lastChallenge) continue;
            Make<ChallengeSelect>(challenge, select =>
            {
                select.challengeIndex = int.Parse(numbers.Last());
                select.isMainChallenge = numbers.Length == 2;
                select.parent = select.isMainChallenge ? null : objects["Challenge-" + numbers[1]];
                select.completedChallengeColor = new Color(1, 0.8f, 0);
                select.uncompletedChallengeColor = Color.white;
                select.challangeInfoPanel = Resources.Load("UI/UI-ChallengeInfoPanel") as GameObject;
                Wire(select.button.gameObject, select.OpenInfoWindow);
            }, list.transform);
        }

        if (index + 1 < sagas.Length)
            Make<NextSagaSelect>("NextSaga", next =>
            {
                next.lastChallenge = objects["Challenge-" + sagas[index].lastChallenge].GetComponent<ChallengeSelect>();
                next.buttonNextSaga.name = sagas[index + 1].name;
                next.buttonNextSaga.AddComponent<Text>().text = "Next Saga";
                objects[sagas[index + 1].name] = next.buttonNextSaga;
                Wire(next.buttonNextSaga, () => next.SetSaga(next.buttonNextSaga), () => ui.LoadLevel("ModeSelection"));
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
    /// what the inspector holds (parts it replaces are removed); then it is activated, so that it
    /// wakes with its fields set, as in a scene.
    /// </summary>
    public static T Make<T>(string name, Action<T> init = null, Transform parent = null, string tag = "Untagged") where T : Component
    {
        var go = new GameObject(name) { tag = tag };
        go.SetActive(false);
        go.transform.parent = parent;
        objects[name] = go;
        T component = go.AddComponent<T>();
        var filled = new List<(FieldInfo field, object value)>();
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
            filled.Add((field, field.GetValue(component)));
        }
        init?.Invoke(component);
        // The parts of a field that init set otherwise are not in the scene.
        foreach (var (field, value) in filled.Where(f => f.field.GetValue(component) != f.value))
            foreach (object part in value as Array ?? new[] { value })
                UnityEngine.Object.DestroyImmediate(part is Component c ? c.gameObject : (GameObject)part);
        go.SetActive(true);
        return component;
    }

    static T Part<T>(string name, Transform parent) where T : Component => (T)Part(typeof(T), name, parent);

    static GameObject Part(string name, Transform parent) => Part<Transform>(name, parent).gameObject;

    /// <summary>The object's button (added where it has none), whose On Click runs the calls in turn.</summary>
    static void Wire(GameObject go, params UnityAction[] calls)
    {
        Button button = go.GetComponent<Button>() ?? go.AddComponent<Button>();
        foreach (UnityAction call in calls) button.onClick.AddListener(call);
    }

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
