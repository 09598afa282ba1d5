// The start: a console host that does the engine's part for a play session on the stand-ins.
// On each scene load it builds that scene's objects (Scenes.cs); it reads typed commands as the
// touch screen (a press of a button shown, a drag, the battle's stick and buttons), runs frames,
// sends the events of the animation clips that the characters and the UI play, and prints the
// texts that changed on screen and what the outside services received. The game's logic is in src/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using GooglePlayGames;
using Heyzap;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public static class Program
{
    const string Help = "commands: tap <button> | drag <slider or list> <value> | screen | move <x> <y> | press <Attack|Blast|Block|Energy>"
        + " | release <button> | wait <frames> | quit   (a name with spaces goes in quotes)";
    static readonly string[] Buttons = { "Attack", "Blast", "Block", "Energy" };
    static readonly Dictionary<Text, string> shown = new Dictionary<Text, string>();
    static List<string> received = new List<string>();
    static readonly Dictionary<CharacterActions, Clip> clips = new Dictionary<CharacterActions, Clip>();
    static readonly Dictionary<Animator, float> closing = new Dictionary<Animator, float>();

    class Clip { public string name; public int step = 1; public float time; public bool ended; }

    /// <summary>
    /// The saved values (PlayerPrefs) are read from the file given as the first argument, or from
    /// saved.json in the game's data folder, and written back at quit or at the end of the input.
    /// </summary>
    static int Main(string[] args)
    {
        PlayerPrefs.Load(args.Length > 0 ? args[0] : Path.Combine(Application.persistentDataPath, "saved.json"));
        SceneManager.sceneLoaded += (scene, mode) => Scenes.Build(scene.name);
        SceneManager.LoadScene("MainMenu");
        Run(1);
        Console.WriteLine(Help);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = Regex.Matches(line, "\"([^\"]*)\"|\\S+").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
            if (words.Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            if (words[0] == "quit") break;
            int frames;
            try { frames = Command(words); }
            catch (Exception e)
            {
                // What a button's On Click threw; as in the engine, the session goes on.
                Console.WriteLine("  error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
                frames = 1;
            }
            if (frames < 0) Console.WriteLine(Help);
            else Run(frames);
        }
        PlayerPrefs.Save();
        return 0;
    }

    /// <summary>Does what a touch does; returns the frames to run after it, or -1 for an unknown command.</summary>
    static int Command(string[] words)
    {
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "tap" when words.Length == 2:
                Button button = ButtonsShown().FirstOrDefault(b => b.name == arg);
                if (button is null) Console.WriteLine("  no button " + arg + " is shown");
                else button.onClick.Invoke();
                return button is null ? 0 : 1;
            case "drag" when words.Length == 3 && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float value):
                value = Mathf.Clamp01(value);
                Slider slider = UnityEngine.Object.FindObjectsOfType<Slider>().FirstOrDefault(b => b.name == arg && b.enabled && b.interactable);
                ScrollRect list = UnityEngine.Object.FindObjectsOfType<ScrollRect>().FirstOrDefault(l => l.name == arg && l.enabled);
                if (slider is not null)
                {
                    slider.value = value;
                    slider.onValueChanged.Invoke(value);
                }
                else if (list is not null)
                {
                    list.verticalNormalizedPosition = value;
                    list.onValueChanged.Invoke(list.normalizedPosition);
                }
                else Console.WriteLine("  no slider or list " + arg + " is shown");
                return slider is null && list is null ? 0 : 1;
            case "screen":
                foreach (Text text in OnScreen()) Print(text, text.text);
                Console.WriteLine("  buttons: " + string.Join(", ", ButtonsShown().Select(b => b.name.Contains(' ') ? "\"" + b.name + "\"" : b.name)));
                return 0;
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
        }
        return -1;
    }

    /// <summary>
    /// Runs frames, then prints the texts that came on screen or changed meanwhile (a popup that came
    /// and went too) and what the outside services received.
    /// </summary>
    static void Run(int frames)
    {
        var changed = new List<(Text text, string value)>();
        for (int i = 0; i < frames; i++)
        {
            PlayClips();
            Engine.RunFrame();
            var onScreen = OnScreen().ToList();
            foreach (Text gone in shown.Keys.Except(onScreen).ToList()) shown.Remove(gone);
            foreach (Text text in onScreen.Where(t => !shown.TryGetValue(t, out string was) || was != t.text))
            {
                shown[text] = text.text;
                changed.RemoveAll(c => ReferenceEquals(c.text, text));
                changed.Add((text, text.text));
            }
        }
        foreach (var (text, value) in changed) Print(text, value);

        List<string> now = Received(), before = received.ToList();
        foreach (string line in now.Where(l => !before.Remove(l))) Console.WriteLine("  " + line);
        received = now;
    }

    static void Print(Text text, string value) => Console.WriteLine("  " + text.name + ": " + value.Replace("\n", " "));

    /// <summary>The buttons that a touch can press: active in the hierarchy, enabled and interactable.</summary>
    public static IEnumerable<Button> ButtonsShown() => UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.enabled && b.interactable);

    static IEnumerable<Text> OnScreen() => UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled && t.text != "");

    /// <summary>What the outside services have received so far, a line each, as their stand-ins keep it.</summary>
    static List<string> Received()
    {
        PlayGamesPlatform platform = PlayGamesPlatform.Instance;
        var lines = MisavikAdsMediation.shown.Select(ad => "Ads: " + ad).ToList();
        if (platform.user.authenticated) lines.Add("Play Games: signed in");
        lines.AddRange(platform.scores.Select(s => "Play Games: score " + s.Value + " on " + s.Key));
        lines.AddRange(platform.achievements.Select(a => "Play Games: achievement " + a.Key + " at " + a.Value + "%"));
        lines.AddRange(platform.screensShown.Select(s => "Play Games: shows " + s));
        if (GoogleAnalytics.instance) lines.AddRange(GoogleAnalytics.instance.screensLogged.Select(s => "Analytics: " + s));
        lines.AddRange(AndroidJavaObject.calls.Where(c => c.Contains("EXTRA_TEXT") || c.Contains("startActivity")).Select(c => "Android: " + c));
        AudioSource music = GameObject.FindWithTag("GameMusic")?.GetComponent<AudioSource>();
        if (music != null && music.isPlaying) lines.Add("GameMusic: plays " + music.clip.name + ", volume " + music.volume);
        return lines;
    }

    /// <summary>
    /// Animation clips are art; this sends their events. A rush steps in to its target first, and its
    /// step starts once it is there (a body stops it at the target's surface); an attack step hits
    /// at 0.1 s and ends at 0.3 s (the third step is the final one and knocks down); a blast is
    /// charged at 0.1 s, released at 0.3 s and ends at 0.5 s; a transformation ends after 1 s. A
    /// panel's closing clip, which its script starts with the Close parameter, ends after 0.25 s in
    /// HidePanel.
    /// </summary>
    public static void PlayClips()
    {
        foreach (var animator in UnityEngine.Object.FindObjectsOfType<Animator>().Where(a => a.GetBool("Close")))
        {
            closing[animator] = closing.GetValueOrDefault(animator) + Time.deltaTime;
            if (closing[animator] >= 0.25f) animator.gameObject.SendMessage("HidePanel");
        }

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
                    form.SendMessage("TriggerStepIn", actions.TargetDistance() / 12f);
                }
            }
            if (name == null || actions.triggerStepIn && actions.currentAttack == actions.attacks.rushAttack) continue;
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
}
