/*
 * Runs the settings screen. It saves graphics quality and music volume in PlayerPrefs and applies
 * each change at once, and every frame it highlights the icon for the saved quality level. The
 * static SetDefault methods write the first-run values once, each guarded by its own string flag.
 * Until SetDefaultVolume has run, GetCurrentVolume returns PlayerPrefs' default of 0 for the
 * missing key.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSettingsController : MonoBehaviour
{
	public Slider volumeControl;
	public Image iconHigh, iconMedium, iconLow;
	public Color32 selectedColor, unselectedColor;

    GameObject GameMusic;

    // Use this for initialization
    void Start()
    {
        // SetVolume needs this object, so something tagged GameMusic with an AudioSource must
        // exist when Start runs.
        GameMusic = GameObject.FindWithTag("GameMusic");
        volumeControl.value = GetCurrentVolume();
    }

	// Update is called once per frame
	void Update ()
	{
        // Levels 0, 1 and 2 map to the low, medium and high icons; any other level leaves the
        // icons unchanged.
        if (GetQuality() == 0)
        {
            iconLow.color = selectedColor;
            iconMedium.color = unselectedColor;
            iconHigh.color = unselectedColor;
        }
        else if (GetQuality() == 1)
        {
            iconLow.color = unselectedColor;
            iconMedium.color = selectedColor;
            iconHigh.color = unselectedColor;
        }
        else if (GetQuality() == 2)
        {
            iconLow.color = unselectedColor;
            iconMedium.color = unselectedColor;
            iconHigh.color = selectedColor;
        }
    }

	#region Quality Settings
	public void SetQuality (int quality)
	{
		PlayerPrefs.SetInt ("Graphics Quality", quality);
		// The stored int is passed to Unity as a quality level index, so it must be within the
		// project's defined levels.
		QualitySettings.SetQualityLevel (quality);
	}

    public int GetQuality()
    {
        return PlayerPrefs.GetInt("Graphics Quality");
    }
    #endregion

    #region Music Settings
	public void SetVolume ()
	{
		// The value is read from the slider rather than from a parameter, and the change is also
		// pushed straight to the music's AudioSource.
		PlayerPrefs.SetFloat ("Music Volume", volumeControl.value);
        GameMusic.GetComponent<AudioSource>().volume = volumeControl.value;
    }

    public static float GetCurrentVolume()
    {
        return PlayerPrefs.GetFloat("Music Volume");
    }
    #endregion

    public static void SetDefaultVolume ()
	{
        // The flag check means the default is written only once, so later calls keep the player's
        // chosen volume.
        if (PlayerPrefs.GetString("Init Music") != "True")
        {
            PlayerPrefs.SetFloat("Music Volume", 1f);
            PlayerPrefs.SetString("Init Music", "True");
        }
    }
    public static void SetDefaultGraphicsQuality()
    {
        if (PlayerPrefs.GetString("Init Graphics") != "True")
        {
            PlayerPrefs.SetInt("Graphics Quality", 2);
            QualitySettings.SetQualityLevel(2);
            PlayerPrefs.SetString("Init Graphics", "True");
        }
    }

	public static void SetGraphicsQuality ()
	{
        // If no quality was ever saved, GetInt returns 0 and the lowest level is applied.
        QualitySettings.SetQualityLevel (PlayerPrefs.GetInt ("Graphics Quality"));
	}
}
