using ZalviZo;
using UnityEngine;

/// <summary>
/// Uses the first provider that reports support. The choice is static, so it is shared by every
/// instance.
/// </summary>
public class FileSystem : Singleton<FileSystem> {

    public enum FileType {
        SaveData,
        FileCacheHighImportance,
        FileCacheLowImportance,
    }

    [SerializeField] private FileSystemProvider[] m_providers;

    private static FileSystemProvider s_currentProvider;

    private void Awake() {

        // We don't want to call this every time an instance is fetched, so we only call it in awake.
        if (s_currentProvider == null) {
            Initialise();
        }

    }

    private void Initialise() {

        // Array order is the priority. StandardFileSystem always reports support, so any provider
        // listed after it is never chosen.
        foreach (FileSystemProvider provider in m_providers) {
            if (provider.IsSupportedOnPlatform()) {
                s_currentProvider = provider;
                break;
            }
        }

        if (s_currentProvider != null) {
            DebugLog.Log("[FILESYSTEM] FileSystem Selected: " + s_currentProvider);
        } else {
            // If no provider reports support, Provider stays null.
            DebugLog.LogError("[FILESYSTEM] NO FILE SYSTEM FOUND!");
        }

    }

    public static FileSystemProvider Provider {
        get {

            // Sometimes this could be called before Awake has been called. This situation should be avoided, but this will prevent run-time errors.
            if (s_currentProvider == null && FileSystem.Instance != null) {
                FileSystem.Instance.Initialise();
            }

            return s_currentProvider;
        }
    }

}
