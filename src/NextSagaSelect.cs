using UnityEngine;

/// <summary>
/// Shows the next-saga button only while the assigned challenge reports completion, checked every
/// frame, and stores a chosen object's name as the saga.
/// </summary>
public class NextSagaSelect : MonoBehaviour
{
    public ChallengeSelect lastChallenge;
    public GameObject buttonNextSaga;

    void Update()
    {
        if (lastChallenge.isCompleted)
        {
            buttonNextSaga.SetActive(true);
        }

        else
        {
            buttonNextSaga.SetActive(false);
        }
    }
    public void SetSaga(GameObject sagaUI)
    {
        DataManager.SetSaga(sagaUI.name);
    }
}
