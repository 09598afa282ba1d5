using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level up, next wave and bonus popups: shows its text and removes itself after its lifetime.
/// </summary>
public class UILevelUp : MonoBehaviour
{
    public Text levelText;
    public float lifeTime = 2f;

    void Start()
    {
        Destroy(gameObject, lifeTime);
    }

    public void SetLevelText(string text)
    {
        levelText.text = text;
    }
}
