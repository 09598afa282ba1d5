/*
 * Keeps one music player alive across scene loads. It plays the menu clip at start and a random
 * battle clip on request, taking its starting volume from the saved settings. The first instance
 * is held in a static reference, and any later copy destroys itself in Awake before its Start
 * runs.
 */
using UnityEngine;

public class GameMusicController : MonoBehaviour {
	public AudioClip mainMenu;
	public AudioClip[] battleMusic;
	static GameMusicController instanceRef;

	void Awake () {
		if(instanceRef == null)
        {
            instanceRef = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            DestroyImmediate(this.gameObject);
        }
	}

	// Use this for initialization
	void Start () {
		DontDestroyOnLoad (this);

		this.GetComponent<AudioSource>().clip = mainMenu;
		// Volume is applied only here; PlayBattleMusic and PlayMenuMusic keep whatever volume the
		// AudioSource already has.
		this.GetComponent<AudioSource>().volume = GameSettingsController.GetCurrentVolume();
		this.GetComponent<AudioSource>().Play ();
	}
	
    void DestroyInstanceOfSelf()
    {
        GameObject instance = GameObject.Find(gameObject.name);
        
        if(instance != null)
        {
            if(instance == this.gameObject)
            {
                instance = null;
            }

            else
            {
                Destroy(instance);
            }
        }
    }

	public void PlayBattleMusic ()
	{
		// The integer Random.Range excludes its upper bound, so 3 clips give 1..3 and index 0..2.
		// The array needs at least one clip.
		int songIndex = Random.Range(1, battleMusic.Length + 1);

		this.GetComponent<AudioSource>().clip = battleMusic [songIndex - 1];
		this.GetComponent<AudioSource>().Play ();
	}

	public void PlayMenuMusic ()
	{
		this.GetComponent<AudioSource>().clip = mainMenu;
		this.GetComponent<AudioSource>().Play ();
	}
}
