/*
 * Drives one saga tile. Every frame it decides whether the saga is unlocked and whether it is
 * completed, and updates the icon, colors and name. A tile unlocks when its parent tile is
 * completed, or always when there is no parent. It counts as completed once challenge progress
 * exceeds requiredChallengeToComplete. Selecting an unlocked tile stores the saga and loads the
 * mode selection scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class SagaSelection : MonoBehaviour {
	public GameObject parent;
	[Space(15)]
	public int requiredChallengeToComplete;
	[Space(15)]
	
	public string sagaNameLine1;
	public string sagaNameLine2;
	public Text textSagaName;
	public Sprite[] icons;
	[Space(5)]
	public Image image, icon;
	[Space(15)]
    public Color32 colorIsLocked;
	public Color32 colorIsUnlocked, colorIsCompleted;

	bool isUnlocked;
	bool isCompleted;

	// Update is called once per frame
	void Update () {
		if(parent != null)
		{
			// The parent's isCompleted comes from its own Update, which may have run this frame or
			// the last one depending on script order.
			isUnlocked = parent.GetComponent<SagaSelection>().isCompleted;

			if (isUnlocked)
			{
				// Progress must be above the threshold: with a threshold of 10, progress 10 is not
				// complete and 11 is.
				if (DataManager.GetChallengeProgress() <= requiredChallengeToComplete)
				{
					isCompleted = false;
					// The icons array must hold at least three sprites: 0 locked, 1 unlocked, 2
					// completed.
					icon.sprite = icons[1];
					icon.color = colorIsUnlocked;
				}
				else
				{
					isCompleted = true;
					icon.sprite = icons[2];
					icon.color = colorIsCompleted;
				}
				image.color = Color.white;
				
				textSagaName.text = sagaNameLine1 + "\n" + sagaNameLine2;
			}
			else
			{
				isCompleted = false;
				icon.sprite = icons[0];
				icon.color = colorIsLocked;
				image.color = Color.black;
				textSagaName.text = "Locked";
			}
		}
		else
		{
			// The root tile never changes the image color or name text, so those keep their scene
			// values.
			isUnlocked = true;

			if (DataManager.GetChallengeProgress() <= requiredChallengeToComplete)
			{
				isCompleted = false;
				icon.sprite = icons[1];
				icon.color = colorIsUnlocked;
			}
			else
			{
				isCompleted = true;
				icon.sprite = icons[2];
				icon.color = colorIsCompleted;
			}
		}
	}
	public void SelectSaga (GameObject sagaPrefab)
	{
		// Clicks on locked tiles are ignored.
		if (isUnlocked)
		{
			DataManager.SetSaga (sagaPrefab.name);
			UIController uiControl = new UIController ();
			uiControl.LoadLevel ("ModeSelection");
			Debug.Log (string.Empty + sagaPrefab.name);
		}
	}
}
