// Stand-in for the Unity engine: asset bundles. Nothing here can unpack the engine's bundle format, so a bundle file opens as a bundle that holds no assets.
using System;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        /// <summary>Null (with an error) when the file is missing; otherwise an empty bundle named after the file.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("AssetBundle file not found: " + path);
                return null;
            }
            Debug.LogWarning("AssetBundle " + path + " opened empty: bundle contents cannot be read here.");
            return new AssetBundle { name = Path.GetFileNameWithoutExtension(path) };
        }

        public bool Contains(string name)
        {
            return false;
        }

        public Object LoadAsset(string name)
        {
            return null;
        }

        public Object[] LoadAllAssets(Type type)
        {
            return new Object[0];
        }

        /// <summary>Closes the bundle; afterwards it compares equal to null.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            DestroyImmediate(this);
        }
    }
}
