using UnityEngine;

// Simple script that simply makes a gameobject not destroyable on load.

public class DontDestroyOnLoad : MonoBehaviour
{
    /// <summary>
    /// Done in Start, so the object only becomes persistent once Start has run.
    /// </summary>
    void Start()
    {
        DontDestroyOnLoad(this);
    }
}
