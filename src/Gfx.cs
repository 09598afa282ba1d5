/*
 * Spawns effect prefabs at a given pose. Each instance destroys itself after its particle system's
 * duration.
 */
using UnityEngine;

public class Gfx : MonoBehaviour
{
	public ParticleSystem particle;

	// Use this for initialization
	void Start()
	{
		Destroy (gameObject, particle.duration);
	}

	public static void TriggerGfx(GameObject gfx, Vector3 position, Quaternion rotation)
	{
		GameObject gfxInstance = Instantiate(gfx);
		gfxInstance.transform.position = position;
		gfxInstance.transform.rotation = rotation;
	}
}
