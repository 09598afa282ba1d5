/*
 * Shares the current screen on Android. It captures a screenshot into the app's persistent data
 * folder, waits for the end of the frame, then opens the system share chooser with the image and a
 * text. Both public entry points follow this path and differ only in the text. Share builds an
 * ACTION_SEND intent through Unity's Java bridge, so it needs an Android player to run.
 */
using UnityEngine;
using System.Collections;

public class ScreenshotShare : MonoBehaviour
{
    string ScreenshotName = "screenshot.png";

    string text;

    public void ShareScreenshotWithText()
    {
        text = "Check out my power level in Power Level Warrior 2! #PowerLevelWarrior2 #power #level #warrior";

        // With a bare file name, CaptureScreenshot writes into persistentDataPath on mobile, so
        // this path names the same file.
        string screenShotPath = Application.persistentDataPath + "/" + ScreenshotName;

        // Every call overwrites the same screenshot.png, written at the frame's end.
        Application.CaptureScreenshot(ScreenshotName);

        StartCoroutine(ShareAtEndOfFrame(text, "file://" + screenShotPath));
    }

    public void ShareGame()
    {
        // The store link is built from the app's bundle identifier.
        text = "Power Level Warrior 2 - Google Play https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier + " #PowerLevelWarrior2";

        string screenShotPath = Application.persistentDataPath + "/" + ScreenshotName;

        Application.CaptureScreenshot(ScreenshotName);

        StartCoroutine(ShareAtEndOfFrame(text, "file://" + screenShotPath));
    }

    IEnumerator ShareAtEndOfFrame(string shareText, string imagePath)
    {
        // Defers Share until after the capture requested earlier in this frame.
        yield return new WaitForEndOfFrame();
        Share(shareText, imagePath);
    }

    public void Share(string shareText, string imagePath, string subject = "")
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intent_object = new AndroidJavaObject("android.content.Intent");

        intent_object.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");

        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", imagePath);

        intent_object.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);

        intent_object.Call<AndroidJavaObject>("setType", "image/png");

        intent_object.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intent_object, subject);

        // The chooser is launched from Unity's current activity.
        currentActivity.Call("startActivity", chooser);
    }
}
