/*
 * Shows how many frames were counted in roughly one-second windows. The shown number changes once
 * per window, while the text is rewritten every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class FramerateCounter : MonoBehaviour
{
    public Text fpsCounterText;
    int fps;
    int frameCounter;

    float counterTimer = 1;

    void Update()
    {
        counterTimer -= Time.deltaTime;

        frameCounter++;

        if (counterTimer < 0)
        {
            counterTimer = 1;

            fps = frameCounter;
            frameCounter = 0;
        }

        fpsCounterText.text = "FPS: " + fps;
    }
}
