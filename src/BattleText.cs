/*
 * Spawns short-lived text popups from prefabs in Resources. The float, damage and exp variants
 * place the text half a unit off the given position and destroy it after a fixed delay. The screen
 * variant sets text and size without positioning. The level-up, next-wave and bonus variants hand
 * the text to the prefab's UILevelUp component. The BattleText variants need the prefab to carry
 * this component with popUp assigned, and damage and exp also need an Animator.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleText : MonoBehaviour
{
	public Text popUp;

	// Update is called once per frame
	void Update ()
	{
		// Aligns the popup's forward axis with the main camera's view direction every frame, so
		// the text stays readable while the camera moves.
		transform.rotation = Quaternion.LookRotation (Camera.main.transform.forward);
	}

	public static void TriggerFloatText (string text, Vector3 position)
	{
		GameObject fxPrefab = Resources.Load("UI/UI-FloatText") as GameObject;

		GameObject battleTextPopUp = Instantiate (fxPrefab);
		// Subtracting Vector3.forward / 2 moves the popup half a unit along world negative Z, so
		// (0, 1, 3) becomes (0, 1, 2.5).
		battleTextPopUp.transform.position = position - Vector3.forward / 2;
		battleTextPopUp.GetComponent<BattleText> ().popUp.text = text;

		Destroy (battleTextPopUp, 0.75f);
	}

    public static void TriggerScreenText(string text, int textSize)
    {
        GameObject fxPrefab = Resources.Load("UI/UI-StageStatus") as GameObject;

        GameObject battleTextPopUp = Instantiate(fxPrefab);
        battleTextPopUp.GetComponent<BattleText>().popUp.text = text;
        // resizeTextMaxSize only caps the font size when Best Fit is enabled on the Text.
        battleTextPopUp.GetComponent<BattleText>().popUp.resizeTextMaxSize = textSize;

        Destroy(battleTextPopUp, 1.2f);
    }

    public static void TriggerDamageText (string text, Vector3 position, bool isCrit)
	{
		GameObject fxPrefab = Resources.Load("UI/UI-FloatText") as GameObject;

		GameObject battleTextPopUp = Instantiate (fxPrefab);
		battleTextPopUp.transform.position = position - Vector3.forward / 2;
		battleTextPopUp.GetComponent<BattleText> ().popUp.text = text;
		if (isCrit) {
			// The Crit flag is set only on crits; otherwise it stays at the prefab's default.
			battleTextPopUp.GetComponent<Animator> ().SetBool ("Crit", true);
		} 

		Destroy (battleTextPopUp, 0.75f);
	}
	public static void TriggerExpText (string text, Vector3 position)
	{
		GameObject fxPrefab = Resources.Load("UI/UI-FloatText") as GameObject;

		GameObject battleTextPopUp = Instantiate (fxPrefab);
		battleTextPopUp.transform.position = position - Vector3.forward / 2;
		battleTextPopUp.GetComponent<BattleText> ().popUp.text = text;
		// Exp popups live 1 second rather than 0.75.
		battleTextPopUp.GetComponent<Animator> ().SetBool ("Exp", true);

		Destroy (battleTextPopUp, 1f);
	}

	public static void TriggerLevelUpScreenText (string _text)
	{
		GameObject prefab = Resources.Load ("UI/UI-LevelUpPopUp") as GameObject;

		GameObject popUp = Instantiate (prefab);
		// Nothing in this class destroys these popups.
		popUp.GetComponent<UILevelUp> ().SetLevelText (_text);
	}

	public static void TriggerNextWaveScreenText (string _text)
	{
		GameObject prefab = Resources.Load ("UI/UI-NextWavePopUp") as GameObject;

		GameObject popUp = Instantiate (prefab);
		popUp.GetComponent<UILevelUp> ().SetLevelText (_text);
	}

	public static void TriggerBonusPopUp (string _text)
	{
		GameObject prefab = Resources.Load ("UI/UI-BonusPopUp") as GameObject;

		GameObject popUp = Instantiate (prefab);
		popUp.GetComponent<UILevelUp> ().SetLevelText (_text);
	}
}
