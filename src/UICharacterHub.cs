using UnityEngine;
using UnityEngine.UI;

/* The purpose of UICharacterHub is to load the player skin and catch all UI texts.
 */

public class UICharacterHub : MonoBehaviour
{
    // characterFormName, used for playerprefs information on loading the right character skin
    public string characterFormName;

    // Text elements when the character is displayed on screen
    public Text NAME_Text;

    /// <summary>
    /// Each bar is paired with its text. This class only holds the references, and nothing in it
    /// writes to them.
    /// </summary>
    public Image HP_ProgressBar;
    public Text HP_Text;

    public Image EN_ProgressBar;
    public Text EN_Text;

    public Text PLV_Text;

    public Image EXP_ProgressBar;
    public Text EXP_Text;

    public Text LEVEL_Text;
}
