// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredPrefs: plain PlayerPrefs, no encryption and no decoder.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static int GetInt(string key, int defaultValue = 0)
        {
            // The key is used unchanged, where the toolkit stores values under an encrypted key
            // name.
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return PlayerPrefs.GetFloat(key, defaultValue);
        }

        public static void SetFloat(string key, float value)
        {
            PlayerPrefs.SetFloat(key, value);
        }
    }
}
