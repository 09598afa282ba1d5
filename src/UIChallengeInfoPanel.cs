/*
 * Panel for one challenge, set up through AddChallenge and SetCost. Start shows either the start
 * button or a get-more-energy button, depending on whether current energy covers the cost.
 * StartChallenge checks this again, spends energy, switches to battle music and loads the
 * challenge's scene. TriggerHide sets the animator's Close flag, and HidePanel destroys the panel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIChallengeInfoPanel : MonoBehaviour
{
    Challenge challenge;
    int cost;

    public Text status_location;
    public Text status_waves;
    public Text status_reward;

    public GameObject buttonStart;
    public GameObject buttonGetMoreEnergy;

    void Start()
    {
        // Cost must be set before Start runs. Left at its default of 0, any energy amount counts
        // as enough.
        if (cost <= DataManager.GetGameEnergy())
        {
            buttonStart.SetActive(true);
            buttonGetMoreEnergy.SetActive(false);
        }
        else
        {
            buttonStart.SetActive(false);
            buttonGetMoreEnergy.SetActive(true);
        }
    }

    public void TriggerHide()
    {
        GetComponent<Animator>().SetBool("Close", true);
    }

    public void HidePanel()
    {
        Destroy(gameObject);
    }

    public void StartChallenge()
    {
        if (cost <= DataManager.GetGameEnergy())
        {
            // ConsumeGameEnergy takes no amount, so the energy spent is decided there and not by
            // cost.
            DataManager.ConsumeGameEnergy();

            GameObject gameMusicController = GameObject.FindWithTag("GameMusic");
            // Needs an object tagged "GameMusic" that carries a GameMusicController.
            gameMusicController.GetComponent<GameMusicController>().PlayBattleMusic();

            // The scene name is stored before loading, so DataManager still knows the current
            // challenge after the switch.
            DataManager.SetCurrentChallengeScene(challenge.sceneName);
            SceneManager.LoadScene(DataManager.GetCurrentChallengeScene());
        }
    }

    public void AddChallenge(Challenge challenge)
    {
        this.challenge = challenge;
    }

    public void SetCost(int value)
    {
        cost = value;
    }
}
