/*
 * Reads and writes PlayerPrefs values under the key constants below, storing booleans as 1 or 0.
 */
using UnityEngine;

public static class EnvConfig
{
    public const string ENABLE_ANALYTICS_PP = "CALLENEX_ANALYTICS_ENABLE";
    public const string ACHIEVEMENTS_UNLOCKED_CACHE = "CALLENEX_ACHIEVEMENTS_UNLOCKED_CACHE";

    public static bool HasPP(string key) => PlayerPrefs.HasKey(key);
    
    public static void SetPPBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    /// <summary>
    /// A missing key reads as 0 and so returns false, as does any stored value other than 1.
    /// </summary>
    public static bool GetPPBool(string key)
    {
        return PlayerPrefs.GetInt(key) == 1;
    }

    /// <summary>
    /// Returns an empty string for a key that was never set.
    /// </summary>
    public static string GetPPString(string key) => PlayerPrefs.GetString(key);
    
    public static void SetPPString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }
}
