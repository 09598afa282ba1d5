/*
 * Plays one-shot sounds. PlaySoundEffect spawns the prefab at the object tagged "AudioListner",
 * and each instance plays its AudioSource on Start and destroys itself once playback stops.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Sfx : MonoBehaviour
{
	private AudioSource clip;

	// Use this for initialization
	void Start ()
	{
		clip = GetComponent<AudioSource> ();
		clip.Play ();
	}

	// Update is called once per frame
	void Update ()
	{
		// A looping AudioSource never stops, so its object is never destroyed here.
		if (!clip.isPlaying)
			Destroy (gameObject);
	}

	public static void PlaySoundEffect (GameObject sfx)
	{
		GameObject audioListner = GameObject.FindWithTag ("AudioListner");
		GameObject sfxInstance = Instantiate(sfx);
		sfxInstance.transform.position = audioListner.transform.position;
	}
}
