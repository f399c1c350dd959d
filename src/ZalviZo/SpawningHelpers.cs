using UnityEngine;

namespace ZalviZo
{
    /// <summary>
    /// Instantiates prefabs straight under a parent, with the local transform the caller wants.
    /// Each can be called on the prefab, e.g. prefab.InstantiateUnderWithIdentityTransforms(parent).
    /// </summary>
    public static class SpawningHelpers
    {
        /// <summary>An instance under the parent at the given local position and rotation, keeping the prefab's scale.</summary>
        public static GameObject InstantiatePrefab(this GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation)
        {
            GameObject instance = Object.Instantiate(prefab);
            instance.transform.SetParent(parent, false);
            instance.transform.localPosition = localPosition;
            instance.transform.localRotation = localRotation;
            instance.transform.localScale = prefab.transform.localScale;
            return instance;
        }

        /// <summary>An instance under the parent at its origin, unrotated and unscaled.</summary>
        public static GameObject InstantiateUnderWithIdentityTransforms(this GameObject prefab, Transform parent)
        {
            GameObject instance = Object.Instantiate(prefab);
            instance.transform.SetParent(parent, false);
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;
            instance.transform.localScale = Vector3.one;
            return instance;
        }

        /// <summary>An instance under the parent with the prefab's own local position, rotation and scale.</summary>
        public static GameObject InstantiateUnderWithPrefabTransforms(this GameObject prefab, Transform parent)
        {
            GameObject instance = Object.Instantiate(prefab);
            instance.transform.SetParent(parent, false);
            instance.transform.localPosition = prefab.transform.localPosition;
            instance.transform.localRotation = prefab.transform.localRotation;
            instance.transform.localScale = prefab.transform.localScale;
            return instance;
        }
    }
}
