// Stand-in for the encrypted-prefs plug-in (CryptoPlayerPrefs): keeps its values in the
// stand-in PlayerPrefs under the same keys, unencrypted.
using UnityEngine;

public static class CryptoPlayerPrefs
{
    public static void SetFloat(string key, float value) => PlayerPrefs.SetFloat(key, value);
    public static float GetFloat(string key) => PlayerPrefs.GetFloat(key);
    public static void SetString(string key, string value) => PlayerPrefs.SetString(key, value);
    public static string GetString(string key) => PlayerPrefs.GetString(key);
    public static void DeleteKey(string key) => PlayerPrefs.DeleteKey(key);
}
