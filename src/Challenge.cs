/*
 * Data holder for one challenge: scene name, wave objects and an optional unlockable reward.
 */
using UnityEngine;

public class Challenge : MonoBehaviour {

    public string sceneName;
    public GameObject[] waves;
    public GameObject unlockable;
}
