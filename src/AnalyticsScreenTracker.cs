/*
 * Builds one screen name from the character, level and formatted total play time in Start, then
 * logs it to Google Analytics once, on the first frame in which the analytics instance exists.
 */
using UnityEngine;

public class AnalyticsScreenTracker : MonoBehaviour
{
    bool screenViewed;

    string trackingInfo;

    void Start()
    {
        trackingInfo = "Player: " + DataManager.GetCharacter();
        trackingInfo += " - Level: " + DataManager.GetStat(DataManager.level);
        trackingInfo += " - Time: " + TotalGameTime.ParseToTime(DataManager.GetStat(TotalGameTime.totalGameTime));

        screenViewed = true;
    }

    void Update()
    {
        if (GoogleAnalytics.instance && screenViewed)
        {
            GoogleAnalytics.instance.LogScreen(trackingInfo);

            screenViewed = false;
        }
    }
}
