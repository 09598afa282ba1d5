using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The on-screen battle buttons. PlayerControls swaps their icons and colours to show what each
/// button does at the moment.
/// </summary>
public class UIPlayerControls : MonoBehaviour
{
    public Button buttonBlock;
    public Button buttonAttack;
    public Button buttonBlast;
    public Button buttonEnergy;

    public Color defaultColor;
    public Color alternateColor;

    public Image teleportCooldownIcon;
    public Image rushCooldownIcon;
    public Image iconAttack;
    public Image iconBlast;
    public Image iconEnergy;

    public Sprite comboAttackIcon;
    public Sprite rushAttackIcon;
    public Sprite smallBlastIcon;
    public Sprite bigBlastIcon;
    public Sprite lockedAbilityIcon;
    public Sprite powerUpIcon;
    public Sprite powerDashIcon;

    /// <summary>
    /// Only normalColor changes, as in UICharacterCustomization.ActivateButton.
    /// </summary>
    public void UpdateButtonNormalColor(Button button, Color color)
    {
        ColorBlock colorBlock = button.colors;
        colorBlock.normalColor = color;
        button.colors = colorBlock;
    }
}
