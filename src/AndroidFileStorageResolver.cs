/*
 * Resolves Android storage directory paths and external storage state by calling static methods on
 * a Java helper class through Unity's Java bridge. Each public method creates an AndroidJavaClass,
 * makes one static call and disposes the handle when the using block ends. Location values are
 * turned into directory type names through a parallel string table before they reach the Java
 * side. The component survives scene loads and is reached through the lazily found Instance.
 */
using UnityEngine;

public class AndroidFileStorageResolver : MonoBehaviour
{
    public enum Location
    {
        DIRECTORY_UNSPECIFIED,
        DIRECTORY_MUSIC,
        DIRECTORY_PODCASTS,
        DIRECTORY_RINGTONES,
        DIRECTORY_ALARMS,
        DIRECTORY_NOTIFICATIONS,
        DIRECTORY_PICTURES,
        DIRECTORY_MOVIES,
        DIRECTORY_DOWNLOADS,
        DIRECTORY_DCIM,
        DIRECTORY_DOCUMENTS,
    }

    /// <summary>
    /// Must stay in the same order as Location, because the methods index it by the enum's integer
    /// value. For example, DIRECTORY_DOWNLOADS is 8 and maps to "Download", while index 0 is null
    /// for DIRECTORY_UNSPECIFIED.
    /// </summary>
    static string[] s_locationIds = new string[]
    {
        null,
        "Music",
        "Podcasts",
        "Ringtones",
        "Alarms",
        "Notifications",
        "Pictures",
        "Movies",
        "Download",
        "DCIM",
        "Documents",
    };

    static AndroidFileStorageResolver s_instance;

    public static AndroidFileStorageResolver Instance
    {
        get
        {
            if (s_instance == null)
            {
                // If no such component is loaded, s_instance stays null and every later access
                // searches again. Awake does not set s_instance.
                s_instance = (AndroidFileStorageResolver)FindObjectOfType(typeof(AndroidFileStorageResolver));
                return s_instance;
            }
            else
            {
                return s_instance;
            }
        }
    }

    void Awake ()
    {
        // Keeps the object across scene loads, so the cached instance is not destroyed when the
        // scene changes.
        DontDestroyOnLoad(gameObject);
    }

    public string GetInternalStorageDirectory()
    {
        using (var androidJavaClass = new AndroidJavaClass("se.meldenix.androidplugin.StoragePathResolver"))
        {
            return androidJavaClass.CallStatic<string>("getInternalStorageDirectory");
        }
    }

    public string GetInternalCacheDirectory()
    {
        using (var androidJavaClass = new AndroidJavaClass("se.meldenix.androidplugin.StoragePathResolver"))
        {
            return androidJavaClass.CallStatic<string>("getInternalCacheDirectory");
        }
    }

    public string GetExternalStorageAppDirectory(Location location = Location.DIRECTORY_UNSPECIFIED)
    {
        using (var androidJavaClass = new AndroidJavaClass("se.meldenix.androidplugin.StoragePathResolver"))
        {
            // With the default DIRECTORY_UNSPECIFIED, null is passed to the Java method as the
            // directory type.
            return androidJavaClass.CallStatic<string>("getExternalStorageAppDirectory", s_locationIds[(int)location]);
        }
    }

    public string GetExternalStoragePublicDirectory(Location location)
    {
        // Unlike the app directory call, an unspecified location returns null without calling into
        // Java.
        if (location != Location.DIRECTORY_UNSPECIFIED)
        {
            using (var androidJavaClass = new AndroidJavaClass("se.meldenix.androidplugin.StoragePathResolver"))
            {
                return androidJavaClass.CallStatic<string>("getExternalStoragePublicDirectory", s_locationIds[(int)location]);
            }
        }
        else
        {
            return null;
        }
    }

    public bool IsExternalStorageWritable()
    {
        using (var androidJavaClass = new AndroidJavaClass("se.meldenix.androidplugin.StoragePathResolver"))
        {
            return androidJavaClass.CallStatic<bool>("isExternalStorageWritable");
        }
    }

    public bool IsExternalStorageReadable()
    {
        using (var androidJavaClass = new AndroidJavaClass("se.meldenix.androidplugin.StoragePathResolver"))
        {
            return androidJavaClass.CallStatic<bool>("isExternalStorageReadable");
        }
    }
}
