/*
 * Highlights the selected character's button and shows only that character's avatar, based on the
 * name stored in DataManager. SetCharacter stores a new choice and refreshes the view, and the
 * status text mirrors the stored name every frame.
 */
using UnityEngine;

using UnityEngine.UI;

public class CharacterSelection : MonoBehaviour {

	public string characterName;
	public Text selectedCharacterStatusTest;
	public GameObject[] characterAvatars;
	public Image[] characterButtons;
	public Color32 disabledColor;

	void Start () {
		RefreshCharacterSelection();
	}	
	
	void Update () {
		selectedCharacterStatusTest.text = DataManager.GetCharacter();
	}

	/// <summary>
	/// Returns true only when PlayerPrefs holds "True" under the current character name followed by
	/// "Init".
	/// </summary>
	bool IsInitialized () {
		if(PlayerPrefs.GetString(DataManager.GetCharacter() + "Init") != "True"){
			return false;
		}else{
			return true;
		}
	}

	public void SetCharacter (string characterName) {
		this.characterName = characterName;
		DataManager.SetCharacter(characterName);
		RefreshCharacterSelection();
	}

	public void RefreshCharacterSelection () {
		foreach(Image button in characterButtons){
			// Buttons match by the "Button-" prefix plus the character name, while avatars at 228
			// match by the exact name.
			if(button.name != "Button-" + DataManager.GetCharacter()){
				button.color = disabledColor;
			}else{
				button.color = Color.white;
			}
		}

		foreach(GameObject avatar in characterAvatars){
			if(avatar.name != DataManager.GetCharacter()){
				avatar.SetActive(false);
			}else{
				avatar.SetActive(true);
			}
		}
	}
}
