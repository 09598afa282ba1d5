using System.Linq;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>The stage scene's root objects as the scene holds them, and the clips' part in a battle.</summary>
public static class BattleStage
{
    /// <summary>
    /// The menu scene and its first frame (a new player's start; its kept objects stay), then what
    /// <paramref name="setup"/> sets as if earned before, the challenge stored as
    /// ChallengeSelect.OpenInfoWindow stores it, then its stage scene and its first two frames (the
    /// first wave comes in the first, its enemies start in the second).
    /// </summary>
    public static StageController Open(string challenge = "Challenge-1", bool movesListSeen = true, System.Action setup = null)
    {
        Stage.Load("MainMenu");
        Stage.Frames(1);
        setup?.Invoke();
        if (movesListSeen) DataManager.UnlockItem("Init Moves List");
        string[] index = challenge.Split('-');
        DataManager.SetChallengeIndex(int.Parse(index[1]));
        if (index.Length > 2) DataManager.SetSideChallengeIndex(int.Parse(index[2]));
        DataManager.SetChallengeType(index.Length == 2);
        DataManager.SetCurrentChallengeLevel(challenge);

        Stage.Load((Resources.Load("Challenges/" + challenge) as GameObject).GetComponent<Challenge>().sceneName);
        Stage.Frames(2);
        return GameObject.FindWithTag("GameController").GetComponent<StageController>();
    }

    public static CharacterActions Player => GameObject.FindWithTag("Player").GetComponent<CharacterActions>();
    public static CharacterActions Enemy(string name = "Sand Thug") =>
        Object.FindObjectsOfType<EnemyAI>().Select(e => e.GetComponent<CharacterActions>()).First(e => e.name == name && !e.dead);
    public static GameObject Spawned(string prefabName) => GameObject.Find(prefabName + "(Clone)");

    /// <summary>Sends an animation event as the clip playing on the character's form would.</summary>
    public static void Event(CharacterActions character, string name, object value = null) =>
        character.animController.gameObject.SendMessage(name, value);

    /// <summary>Sets the animator's state, as the clip reaching it would.</summary>
    public static void State(CharacterActions character, string state) => character.animController.Play(state);

    /// <summary>The clip's last state, then back to idle as the animator goes when the clip ends.</summary>
    public static void Finish(CharacterActions character, string clip)
    {
        State(character, clip + "_final");
        Stage.Frames();
        State(character, "Idle");
    }

    /// <summary>Presses a button for one frame and lets it go the next.</summary>
    public static void Tap(string button)
    {
        CrossPlatformInputManager.SetButtonDown(button);
        Stage.Frames();
        CrossPlatformInputManager.SetButtonUp(button);
        Stage.Frames();
    }

    /// <summary>Puts a character at a place on the stage floor, facing right (1) or left (-1).</summary>
    public static void Place(CharacterActions character, float x, float facing = 1f)
    {
        character.transform.position = new Vector3(x, StageController.borderFloor + character.transform.localScale.y * .5f, 0);
        character.lastInputX = facing;
    }
}
