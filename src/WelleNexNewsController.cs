/*
 * Shows the news panel only while at least one feed's Button component is enabled. The panel
 * starts hidden. Update first recounts the enabled feed buttons after half a second, then once a
 * second, and shows or hides the panel to match. Every feed object needs a Button component.
 */
using UnityEngine;
using UnityEngine.UI;

public class WelleNexNewsController : MonoBehaviour
{
    public GameObject newsPanel;
    public GameObject[] feeds;
    public int activeFeeds;

    float updateTimer = 0.5f;

    void Start()
    {
        newsPanel.SetActive(false);
        activeFeeds = feeds.Length;
    }

    void Update()
    {
        updateTimer -= Time.deltaTime;

        if (updateTimer <= 0)
        {
            // The count restarts from the full feed total each time, and each disabled button
            // lowers it by one.
            activeFeeds = feeds.Length;

            foreach (GameObject feed in feeds)
            {
                if (!feed.GetComponent<Button>().enabled)
                {
                    activeFeeds--;
                    Debug.Log(activeFeeds);
                }
            }

            if (activeFeeds <= 0)
            {
                newsPanel.SetActive(false);
            }
            else
            {
                newsPanel.SetActive(true);
            }

            updateTimer = 1.0f;
        }
    }
}
