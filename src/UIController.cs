using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene and canvas navigation. The menu scene's UIController runs the first-run setup when it
/// wakes; other scripts create one with new just to call its helpers.
/// </summary>
public class UIController : MonoBehaviour
{
    void Awake()
    {
        // Each of these only writes its defaults the first time, so saved progress is kept.
        DataManager.InitPlayerCharacterStats();
        GameSettingsController.SetDefaultVolume();
        GameSettingsController.SetDefaultGraphicsQuality();
        GameSettingsController.SetGraphicsQuality();
        GooglePlayServicesController.GPGActivate();
        GooglePlayServicesController.GlobalGPGLogin();
    }

    /// <summary>A scene left while paused (the moves list) does not leave the next one paused.</summary>
    public void LoadLevel(string levelName)
    {
        Time.timeScale = 1f;
        SceneManager.LoadScene(levelName);
    }

    public void OpenCanvas(GameObject canvas)
    {
        Instantiate(canvas);
    }

    public void Restart()
    {
        LoadLevel(DataManager.GetCurrentChallengeScene());
    }

    /// <summary>
    /// Moves on to the challenge after the current one of the same kind, stores it as
    /// ChallengeSelect.OpenInfoWindow does, and loads its scene. After the last challenge in the
    /// data there is no next one: nothing is stored or loaded.
    /// </summary>
    public void NextChallenge()
    {
        bool isMain = DataManager.IsMainChallenge();
        int index = DataManager.GetChallengeIndex(), sideIndex = DataManager.GetSideChallengeIndex();
        string levelName = NextChallengeName();
        GameObject next = Resources.Load("Challenges/" + levelName) as GameObject;
        if (next == null)
        {
            return;
        }

        if (isMain)
        {
            DataManager.SetChallengeIndex(index + 1);
        }
        else
        {
            DataManager.SetSideChallengeIndex(sideIndex + 1);
        }

        Challenge challenge = next.GetComponent<Challenge>();
        DataManager.SetCurrentChallengeLevel(levelName);
        DataManager.SetCurrentChallengeScene(challenge.sceneName);
        LoadLevel(challenge.sceneName);
    }

    /// <summary>The name of the challenge after the current one of the same kind; the data may not hold it.</summary>
    public static string NextChallengeName()
    {
        int index = DataManager.GetChallengeIndex();
        return DataManager.IsMainChallenge() ? "Challenge-" + (index + 1) : "Challenge-" + index + "-" + (DataManager.GetSideChallengeIndex() + 1);
    }
}
