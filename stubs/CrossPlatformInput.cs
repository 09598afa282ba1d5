// Stand-in for the Standard Assets' CrossPlatformInputManager: virtual axes and buttons that the
// on-screen controls set (here the host or a test). A button reads as down, or up, for the one
// frame after it changed.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly Dictionary<string, int> downFrame = new Dictionary<string, int>();
        static readonly Dictionary<string, int> upFrame = new Dictionary<string, int>();

        public static void SetAxis(string name, float value) => axes[name] = value;
        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0f;

        public static void SetButtonDown(string name) => downFrame[name] = Time.frameCount + 1;
        public static void SetButtonUp(string name) => upFrame[name] = Time.frameCount + 1;
        public static bool GetButtonDown(string name) => downFrame.TryGetValue(name, out var f) && f == Time.frameCount;
        public static bool GetButtonUp(string name) => upFrame.TryGetValue(name, out var f) && f == Time.frameCount;
    }
}
