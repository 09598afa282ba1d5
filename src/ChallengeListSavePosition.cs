/*
 * Restores a scroll view's normalized position from PlayerPrefs on Start, using keys built from
 * sagaName. SavePosition writes the current position back under the same keys.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeListSavePosition : MonoBehaviour {

	public string sagaName;
	public ScrollRect thisScrollRect;

	void Start () {
		if(sagaName == "") {
			sagaName = gameObject.name;
			Debug.LogError("Saga Name field is empty. This is not recommended.");
		}
		GetPosition();
	}

	public void SavePosition () {
		PlayerPrefs.SetFloat(sagaName + " position x", thisScrollRect.horizontalNormalizedPosition);
		PlayerPrefs.SetFloat(sagaName + " position y", thisScrollRect.verticalNormalizedPosition);
	}

	void GetPosition () {
		float posX = PlayerPrefs.GetFloat(sagaName + " position x");
		float posY = PlayerPrefs.GetFloat(sagaName + " position y");

		// This flag is shared by every list, not kept per saga. The first list ever opened starts
		// at (0, 0.5) and sets the flag. After that, each list reads its own keys, which give 0
		// when the key is missing.
		if(PlayerPrefs.GetString("Init Challenge List Position") != "True"){
			posX = 0;
			posY = 0.5f;
			PlayerPrefs.SetString("Init Challenge List Position", "True");
		}

		thisScrollRect.normalizedPosition = new Vector2(posX, posY);
	}
}
