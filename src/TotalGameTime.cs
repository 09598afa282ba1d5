using UnityEngine;

/// <summary>
/// Adds the time played to the "Total Game Time" stat every frame and formats seconds as a time.
/// </summary>
public class TotalGameTime : MonoBehaviour
{
    public static string totalGameTime = "Total Game Time";

    void Update()
    {
        DataManager.SetStat(totalGameTime, DataManager.GetStat(totalGameTime) + Time.deltaTime);
    }

    /// <summary>
    /// Hours, minutes and seconds, e.g. 3725 gives "01:02:05".
    /// </summary>
    public static string ParseToTime(float seconds)
    {
        int total = (int)seconds;
        return string.Format("{0:00}:{1:00}:{2:00}", total / 3600, total % 3600 / 60, total % 60);
    }
}
