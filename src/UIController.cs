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

    public void LoadLevel(string levelName)
    {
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
    /// ChallengeSelect.OpenInfoWindow does, and loads its scene.
    /// </summary>
    public void NextChallenge()
    {
        if (DataManager.IsMainChallenge())
        {
            DataManager.SetChallengeIndex(DataManager.GetChallengeIndex() + 1);
        }
        else
        {
            DataManager.SetSideChallengeIndex(DataManager.GetSideChallengeIndex() + 1);
        }

        string levelName = StageController.CurrentChallengeName();
        Challenge challenge = (Resources.Load("Challenges/" + levelName) as GameObject).GetComponent<Challenge>();

        DataManager.SetCurrentChallengeLevel(levelName);
        DataManager.SetCurrentChallengeScene(challenge.sceneName);
        LoadLevel(challenge.sceneName);
    }
}
