/*
 * Exposes Android storage paths as static properties that forward to
 * AndroidFileStorageResolver.Instance, so a resolver object must exist when they are read.
 */
using UnityEngine;

public static class DataPathResolver
{
    public static string persistentDataPath
    {
        get
        {
            return AndroidFileStorageResolver.Instance.GetInternalStorageDirectory();
        }
    }

    public static string publicPersistentDataPath
    {
        get
        {
            return AndroidFileStorageResolver.Instance.GetExternalStorageAppDirectory();
        }
    }
}
