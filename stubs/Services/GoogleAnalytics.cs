// Stand-in for the analytics plug-in (GoogleAnalytics): a component whose instance is set when it
// wakes, and which keeps the screens logged instead of sending them.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
    public static GoogleAnalytics instance;
    public readonly List<string> screensLogged = new List<string>();

    void Awake()
    {
        instance = this;
    }

    public void LogScreen(string title)
    {
        screensLogged.Add(title);
    }
}
