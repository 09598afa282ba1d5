using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle stage, on the object tagged GameController. It loads the current challenge, spawns
/// the selected character and the player controls, sends the challenge's waves one after another
/// and ends the stage when the last wave is beaten or the player dies.
/// </summary>
public class StageController : MonoBehaviour
{
    public static bool gameOver;
    public static bool triggerEvent;
    public static bool triggerEventDisable;

    /// <summary>
    /// Stage bounds in world units; CharacterActions keeps living characters inside them.
    /// </summary>
    public static float borderLeft = -15f;
    public static float borderRight = 15f;
    public static float borderSky = 8f;
    public static float borderFloor = -2f;

    public int enemyCount;
    public GameObject UI_PlayerInputInstance;
    // The end-of-stage videos, hidden while the battle runs.
    public GameObject buttonRetry;
    public GameObject buttonNextChallenge;

    Challenge challenge;
    int currentWave;
    bool stageEnded;

    void Start()
    {
        gameOver = false;
        triggerEvent = false;
        triggerEventDisable = false;

        DataManager.DeactivateRewardsLogic();

        challenge = (Resources.Load("Challenges/" + CurrentChallengeName()) as GameObject).GetComponent<Challenge>();
        Instantiate(Resources.Load("Characters/Player Characters/" + DataManager.GetCharacter()));
        UI_PlayerInputInstance = Instantiate(Resources.Load("UI/UI-PlayerInput")) as GameObject;

        DataManager.InitMovesList();
        // The moves list shown on the first play pauses the stage; its close button resumes it.
        GameObject movesList = GameObject.Find("UI-MovesList(Clone)");
        if (movesList != null)
        {
            movesList.GetComponentsInChildren<Button>()[0].onClick.AddListener(() => ResumeGame(movesList));
        }
    }

    void Update()
    {
        // An enemy's transformation asks for the stage event to end once it has transformed.
        if (triggerEventDisable)
        {
            triggerEvent = false;
            triggerEventDisable = false;
        }

        if (stageEnded)
        {
            return;
        }

        if (gameOver)
        {
            EndStage("Game Over");
        }
        else if (enemyCount <= 0)
        {
            // The next wave comes in once every enemy of the last one is beaten.
            if (currentWave < challenge.waves.Length)
            {
                Instantiate(challenge.waves[currentWave]);
                currentWave++;
                BattleText.TriggerNextWaveScreenText("Wave " + currentWave);
            }
            else
            {
                CompleteChallenge();
                EndStage("Challenge Complete");
            }
        }
    }

    void CompleteChallenge()
    {
        DataManager.TriggerLevelComplete(DataManager.GetCurrentChallengeLevel());

        // Winning the main challenge at the current progress opens the next one.
        if (DataManager.IsMainChallenge() && DataManager.GetChallengeIndex() == DataManager.GetChallengeProgress())
        {
            DataManager.SetChallengeProgress(DataManager.GetChallengeIndex() + 1);
        }

        if (challenge.unlockable != null && !DataManager.IsItemUnlocked(challenge.unlockable.name))
        {
            DataManager.UnlockItem(challenge.unlockable.name);
            BattleText.TriggerBonusPopUp(challenge.unlockable.name + " Unlocked");
        }
    }

    /// <summary>
    /// The end of a battle, won or lost, offers a retry, and after a win the next challenge where the
    /// data holds one. It counts an ad turn and shows an interstitial when one is due.
    /// </summary>
    void EndStage(string text)
    {
        stageEnded = true;
        BattleText.TriggerScreenText(text, 60);
        buttonRetry.SetActive(true);
        buttonNextChallenge.SetActive(!gameOver && Resources.Load("Challenges/" + UIController.NextChallengeName()) != null);

        AdsController adsController = GameObject.FindWithTag("AdsController").GetComponent<AdsController>();
        adsController.GetAds();
        adsController.ShowAds();
    }

    public void PauseGame()
    {
        Time.timeScale = 0f;
    }

    /// <summary>
    /// Closes a menu shown over the paused stage, such as the moves list, and lets game time run again.
    /// </summary>
    public void ResumeGame(GameObject menu)
    {
        Destroy(menu);
        Time.timeScale = 1f;
    }

    /// <summary>
    /// The stored challenge's name, which is also its resource under Challenges/: "Challenge-N" for a
    /// main challenge, "Challenge-N-M" for a side one, as ChallengeSelect.OpenInfoWindow stores them.
    /// </summary>
    public static string CurrentChallengeName()
    {
        string challengeName = "Challenge-" + DataManager.GetChallengeIndex();
        if (!DataManager.IsMainChallenge())
        {
            challengeName += "-" + DataManager.GetSideChallengeIndex();
        }
        return challengeName;
    }
}
