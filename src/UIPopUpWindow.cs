using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hint window. The opener sets the fields right after instantiating it, and Start shows them.
/// </summary>
public class UIPopUpWindow : MonoBehaviour
{
    public string title;
    public bool requiredLevelToUnlock;
    public int requiredLevel;

    public Text textTitle;
    public Text textRequirement;

    void Start()
    {
        textTitle.text = title;

        if (requiredLevelToUnlock)
        {
            textRequirement.text = "Reach level " + requiredLevel;
        }
    }
}
