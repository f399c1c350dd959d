/*
 * Static pass-through to Unity's PlayerPrefs; each method forwards its arguments unchanged and
 * returns what PlayerPrefs returns.
 */
using UnityEngine;

public static class PlayerPrefsWrapper {

    public static void DeleteAll() {
        PlayerPrefs.DeleteAll();
    }

    public static void DeleteKey( string key ) {
        PlayerPrefs.DeleteKey( key );
    }

    public static float GetFloat( string key ) {
        // A missing key reads as 0f here; GetInt gives 0 and GetString an empty string, as
        // PlayerPrefs does.
        return PlayerPrefs.GetFloat( key );
    }

    public static void SetFloat( string key, float val ) {
        PlayerPrefs.SetFloat( key, val );
    }

    public static int GetInt( string key ) {
        return PlayerPrefs.GetInt( key );
    }

    public static void SetInt( string key, int val ) {
        PlayerPrefs.SetInt( key, val );
    }

    public static string GetString( string key ) {
        return PlayerPrefs.GetString( key );
    }

    public static void SetString( string key, string val ) {
        PlayerPrefs.SetString( key, val );
    }

    public static bool HasKey( string key ) {
        return PlayerPrefs.HasKey( key );
    }

    public static void Save() {
        // Writes pending changes to disk; without it they are saved when the application quits
        // normally.
        PlayerPrefs.Save();
    }

}
