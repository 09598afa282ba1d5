// The start: a console host that does the engine's part for a play session on the stand-ins.
// Scenes are not files, so on each scene load it builds the few root objects that scene holds;
// it reads typed commands as the touch screen, runs frames, sends the events of the animation
// clips the characters play, and prints the texts the screen shows. The game's logic is in src/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

static class Program
{
    const string Help = "commands: character <name> | video energy|exp|drop | open <Challenge-N or Challenge-N-M> | start | close (the moves list)"
        + " | move <x> <y> | press <Attack|Blast|Block|Energy> | release <button> | wait <frames> | menu | quit";
    static readonly string[] Buttons = { "Attack", "Blast", "Block", "Energy" };
    static readonly HashSet<Text> seen = new HashSet<Text>();
    static readonly Dictionary<CharacterActions, Clip> clips = new Dictionary<CharacterActions, Clip>();

    class Clip { public string name; public int step = 1; public float time; public bool ended; }

    /// <summary>
    /// The saved values (PlayerPrefs) are read from the file given as the first argument, or from
    /// saved.json in the game's data folder, and written back at quit or at the end of the input.
    /// </summary>
    static int Main(string[] args)
    {
        PlayerPrefs.Load(args.Length > 0 ? args[0] : Path.Combine(Application.persistentDataPath, "saved.json"));
        SceneManager.sceneLoaded += (scene, mode) => BuildScene(scene.name);
        SceneManager.LoadScene("MainMenu");
        Run(1);
        Console.WriteLine(Help);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            if (words[0] == "quit") break;
            int frames = Command(words);
            if (frames < 1) Console.WriteLine(Help);
            else Run(frames);
        }
        PlayerPrefs.Save();
        return 0;
    }

    /// <summary>Does what a tap does; returns the frames to run after it, or 0 for an unknown command.</summary>
    static int Command(string[] words)
    {
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "character" when arg != "":
                Find<CharacterSelection>().SetCharacter(arg);
                return 1;
            case "video" when new[] { "energy", "exp", "drop" }.Contains(arg):
                var videos = Find<RewardVideoController>();
                if (arg == "energy") videos.EnergyRewardVideo();
                else if (arg == "exp") videos.ExpBonusRewardVideo();
                else videos.DropBonusRewardVideo();
                return 1;
            case "open" when GameObject.Find(arg)?.GetComponent<ChallengeSelect>() != null:
                GameObject.Find(arg).GetComponent<ChallengeSelect>().OpenInfoWindow();
                return 1;
            case "start" when Find<UIChallengeInfoPanel>() != null:
                Find<UIChallengeInfoPanel>().StartChallenge();
                return 1;
            case "close" when GameObject.Find("UI-MovesList(Clone)") != null:
                Find<StageController>().ResumeGame(GameObject.Find("UI-MovesList(Clone)"));
                return 1;
            case "move" when words.Length == 3 && float.TryParse(words[1], out float x) && float.TryParse(words[2], out float y):
                CrossPlatformInputManager.SetAxis("Horizontal", x);
                CrossPlatformInputManager.SetAxis("Vertical", y);
                return 1;
            case "press" when Buttons.Contains(arg):
                CrossPlatformInputManager.SetButtonDown(arg);
                return 1;
            case "release" when Buttons.Contains(arg):
                CrossPlatformInputManager.SetButtonUp(arg);
                return 1;
            case "wait" when int.TryParse(arg, out int frames) && frames > 0:
                return frames;
            case "menu":
                new UIController().LoadLevel("MainMenu");
                return 1;
        }
        return 0;
    }

    /// <summary>Runs frames, then prints the popups that came and went and the texts on screen now.</summary>
    static void Run(int frames)
    {
        var passed = new List<string>();
        for (int i = 0; i < frames; i++)
        {
            PlayClips();
            Engine.RunFrame();
            foreach (var text in OnScreen().Where(t => seen.Add(t))) passed.Add(text.text);
        }
        var screen = OnScreen().Select(t => t.text).ToList();
        passed.RemoveAll(screen.Contains);
        if (passed.Count > 0) Console.WriteLine("  seen: " + string.Join(" | ", passed));
        Console.WriteLine("  screen: " + string.Join(" | ", screen));
    }

    static IEnumerable<Text> OnScreen() => UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled && t.text != "");

    static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault();

    /// <summary>
    /// Animation clips are art; this sends their events. A rush steps in first; an attack step hits
    /// at 0.1 s and ends at 0.3 s (the third step is the final one and knocks down); a blast is
    /// charged at 0.1 s, released at 0.3 s and ends at 0.5 s; a transformation ends after 1 s.
    /// </summary>
    static void PlayClips()
    {
        foreach (var actions in UnityEngine.Object.FindObjectsOfType<CharacterActions>())
        {
            Animator animator = actions.animController;
            GameObject form = animator.gameObject;
            string name = actions.attacking && actions.currentAttack != null && animator.GetBool(actions.currentAttack.name) ? actions.currentAttack.name
                : actions.blasting && actions.currentBlast != null && animator.GetBool(actions.currentBlast.blastAnimation) ? actions.currentBlast.blastAnimation
                : animator.GetBool("Transform") || animator.GetCurrentAnimatorStateInfo(0).IsName("Transform") ? "Transform" : null;
            if (!clips.TryGetValue(actions, out Clip clip) || clip.name != name)
            {
                // A clip that ended or was cut leaves the animator idle; a new one starts at its first step.
                if (clip?.name != null) animator.Play("Idle");
                clips[actions] = clip = new Clip { name = name };
                if (name != null && name != "Transform") animator.Play(name + "_1");
                if (actions.attacking && actions.currentAttack == actions.attacks.rushAttack)
                {
                    form.SendMessage("SetStepInSpeed", 12f);
                    form.SendMessage("TriggerStepIn", 0.25f);
                }
            }
            if (name == null) continue;
            if (clip.ended)
            {
                clip.ended = false;
                clip.time = 0;
                clip.step++;
                animator.Play(name + "_" + clip.step);
            }
            float before = clip.time;
            clip.time += Time.deltaTime;
            bool At(float t) => before < t && clip.time >= t;

            if (name == "Transform")
            {
                if (At(0.01f)) animator.Play("Transform");
                if (At(1f)) { form.SendMessage("ResetTransformationEvent"); animator.Play(""); }
            }
            else if (actions.attacking)
            {
                if (At(0.1f))
                {
                    if (clip.step == 3) { form.SendMessage("SetFallSpeed", 4f); form.SendMessage("TriggerFall", 0.5f); }
                    form.SendMessage("AttackHit", 1f);
                    form.SendMessage("TriggerStun", clip.step);
                }
            }
            else
            {
                if (At(0.1f)) form.SendMessage("InitBlastType");
                if (At(0.3f)) form.SendMessage("ReleaseBlast");
            }
            if (name != "Transform" && At(actions.attacking ? 0.3f : 0.5f))
            {
                animator.Play(clip.step == 3 ? name + "_final" : name + "_" + clip.step + "_end");
                clip.ended = true;
            }
        }
    }

    /// <summary>The root objects each scene holds: the menu with its kept objects, or a battle stage.</summary>
    static void BuildScene(string sceneName)
    {
        if (sceneName != "MainMenu")
        {
            Make<StageController>("GameController", "GameController");
            Make<Camera>("Main Camera", "MainCamera").gameObject.AddComponent<CameraController>();
            new GameObject("Audio Listener") { tag = "AudioListner" };
            return;
        }

        if (GameObject.FindWithTag("GameMusic") == null)
        {
            Make<GameMusicController>("GameMusic", "GameMusic", music =>
            {
                music.gameObject.AddComponent<AudioSource>();
                music.mainMenu = new AudioClip { name = "Menu Theme" };
                music.battleMusic = new[] { new AudioClip { name = "Battle Theme 1" }, new AudioClip { name = "Battle Theme 2" } };
            });
            Make<AdsController>("AdsController", "AdsController");
            Make<GoogleAnalytics>("Analytics", "Untagged", analytics =>
            {
                analytics.gameObject.AddComponent<AnalyticsScreenTracker>();
                analytics.gameObject.AddComponent<TotalGameTime>();
                analytics.gameObject.AddComponent<DontDestroyOnLoad>();
            });
        }
        Make<UIController>("UIController");
        Make<CharacterSelection>("CharacterSelection", "Untagged", selection =>
        {
            selection.selectedCharacterStatusTest = Part<Text>("Selected Character");
            selection.characterAvatars = new GameObject[0];
            selection.characterButtons = new Image[0];
        });
        Make<RewardVideoController>("RewardVideos", "Untagged", videos =>
        {
            videos.buttonRewardEnergy = Part<Image>("Energy Video");
            videos.textRewardEnergy = Part<Text>("Energy Video Text");
            videos.buttonRewardExp = Part<Image>("Exp Video");
            videos.textRewardExp = Part<Text>("Exp Video Text");
            videos.buttonRewardDrop = Part<Image>("Drop Video");
            videos.textRewardDrop = Part<Text>("Drop Video Text");
            videos.noInternetConnection = Part<Text>("No Internet");
        });

        // One button a challenge, named as its resource; side challenges hang under their main one.
        var challenges = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "Challenges"), "*.json")
            .Select(Path.GetFileNameWithoutExtension).OrderBy(n => n.Length).ThenBy(n => n);
        foreach (string challenge in challenges)
        {
            string[] numbers = challenge.Split('-');
            Make<ChallengeSelect>(challenge, "Untagged", select =>
            {
                select.challengeIndex = int.Parse(numbers.Last());
                select.isMainChallenge = numbers.Length == 2;
                if (!select.isMainChallenge) select.parent = GameObject.Find("Challenge-" + numbers[1]);
                select.challangeInfoPanel = Resources.Load("UI/UI-ChallengeInfoPanel") as GameObject;
                select.iconLocked = new GameObject(challenge + " Locked");
                select.text_challengeNumber = Part<Text>(challenge + " Number");
                select.button = Part<Button>(challenge + " Button");
                select.button.gameObject.AddComponent<Outline>();
            });
        }
    }

    /// <summary>A scene object with the component, its fields set before it wakes, as a scene holds it.</summary>
    static T Make<T>(string name, string tag = "Untagged", Action<T> init = null) where T : Component
    {
        var go = new GameObject(name) { tag = tag };
        go.SetActive(false);
        T component = go.AddComponent<T>();
        init?.Invoke(component);
        go.SetActive(true);
        return component;
    }

    static T Part<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();
}
