/*
 * Handles Google Play Games sign-in, leaderboard and achievement screens, score posting and
 * achievement unlocks through Unity's Social API, which GPGActivate points at Play Games. The
 * leaderboard and achievement screens sign the user in on demand and, on success, post the stored
 * high score before opening. Achievement unlocks are also recorded through DataManager, so one
 * earned while signed out is remembered locally.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using UnityEngine.UI;

public class GooglePlayServicesController : MonoBehaviour
{
    public GameObject buttonLogin;
    public Text loginStatus;
    
    public static string leaderboardsID = "YOUR_LEADERBOARD_ID";

    void Start()
    {
		// The login button is hidden at start when a user is already signed in.
		if (Social.localUser.authenticated)
        {
            buttonLogin.SetActive(false);
        }
    }

    public static void GPGActivate()
    {
        PlayGamesPlatform.Activate();
    }

    public void GPGLogin()
    {
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                buttonLogin.SetActive(false);
                BattleText.TriggerBonusPopUp("Success");
            }
            else
            {
                // On failure the button stays visible, so the player can retry.
                loginStatus.text = "Failed to login";
            }
        });
    }

    /// <summary>
    /// A sign-in attempt whose result is ignored. It is static, so it can be called without a scene
    /// instance.
    /// </summary>
    public static void GlobalGPGLogin()
    {
        Social.localUser.Authenticate((bool success) =>
        {
        });
    }

    public void ShowLeaderboardsUI()
    {
        if (Social.localUser.authenticated)
        {
            PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardsID);
        }
        else
        {
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    PostScore(DataManager.GetHighscore());

                    PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardsID);
                }
            });
        }
    }

    public void ShowAchievementUI()
    {
        if (Social.localUser.authenticated)
        {
            PlayGamesPlatform.Instance.ShowAchievementsUI();
        }
        else
        {
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    PostScore(DataManager.GetHighscore());

                    PlayGamesPlatform.Instance.ShowAchievementsUI();
                }
            });
        }
    }

    public static void PostScore(long value)
    {
        if (Social.localUser.authenticated)
        {
            // Scores are reported only while signed in. When signed out, the call does nothing.
            Social.ReportScore(value, leaderboardsID, (bool success) =>
            {
            });
        }
    }

    public static void UnlockAchievement(string achievementID)
    {
        if (Social.localUser.authenticated)
        {
            // The local unlock happens inside the callback, whatever the success flag says.
            Social.ReportProgress(achievementID, 100.0, (bool success) =>
            {
                DataManager.UnlockItem(achievementID);
            });
        }
        else
        {
            // The signed-out prompt appears only the first time, because the achievement is then
            // marked unlocked locally.
            if (!DataManager.IsItemUnlocked(achievementID))
            {
                BattleText.TriggerNextWaveScreenText("Login to unlock achievement!");
                DataManager.UnlockItem(achievementID);
            }
        }
    }
}
