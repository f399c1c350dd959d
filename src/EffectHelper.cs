/*
 * Spawns visual effects under game or UI parent transforms, optionally drawing instances from
 * PoolManager. SpawnFX places each effect at its origin, converting game-world positions into UI
 * space through the two cameras when needed, and starts any FXTrigger with origin, destination,
 * colour, time and value. Spawned instances are tracked in a list that Update prunes of destroyed
 * objects and Clear empties, returning or destroying the effects that are still active.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using Parse;

public class EffectHelper : ZalviZo.Singleton<EffectHelper>
{
    [SerializeField]
    private Transform m_fxHierarchyGame;
    [SerializeField]
    private Transform m_fxHierarchyUI;
    [SerializeField]
    private Transform m_fxHierarchyUIFront;
    [SerializeField]
    private Camera m_gameCamera;
    [SerializeField]
    private Camera m_uiCamera;
    [SerializeField]
    private bool m_usePooling;

    /// <summary>
    /// Effects spawned and not yet cleared. Update removes entries that Unity reports as destroyed.
    /// </summary>
    private List<GameObject> m_currentFX = new List<GameObject>();

    private void Awake()
    {
        if (m_fxHierarchyGame == null || m_fxHierarchyUI == null)
        {
            DebugLog.LogError("EffectHelper: FX Transform is null!");
        }
    }

    /// <summary>
    /// Returns a position for tf in the requested space. Converting into the game layer is
    /// supported only when tf is already on the game layer. For UI, non-game-layer transforms pass
    /// through unchanged.
    /// </summary>
    public Vector3 ResolveTransform(Transform tf, bool toGameLayer)
    {
        if (tf == null)
        {
            return Vector3.zero;
        }

        if (toGameLayer)
        {
            if (tf.gameObject.layer == m_fxHierarchyGame.gameObject.layer)
            {
                return tf.transform.position;
            }
            else
            {
                DebugLog.LogError("Unsupported screen space conversion");
                return Vector3.zero;
            }

        }
        else
        {
            if (tf.gameObject.layer != m_fxHierarchyGame.gameObject.layer)
            {
                return tf.transform.position;
            }
            else
            {
                // Projects the world position to screen coordinates with the game camera, then
                // back into the UI camera's world, keeping the original z.
                Vector3 v = m_gameCamera.WorldToScreenPoint(tf.transform.position);
                Vector3 uiV = m_uiCamera.ScreenToWorldPoint(v);
                uiV.z = tf.transform.position.z;
                return uiV;
            }
        }
    }

    public enum GameLayerType
    {
        GameLayer,
        UILayerNormal,
        UILayerFront
    }

    public GameObject SpawnFX(GameObject fxPrefab, Transform origin, Transform destination, BoardEffects.EffectColor color, float time, GameLayerType gameLayerType, int associatedValue)
    {
        // Pooled instances are reused, so every transform property that matters is reset below.
        GameObject fxInstance = m_usePooling ? PoolManager.Instance.GetFromPool(fxPrefab) : Instantiate(fxPrefab);
        switch (gameLayerType)
        {
            case GameLayerType.GameLayer:
                fxInstance.transform.parent = m_fxHierarchyGame;
              break;
            case GameLayerType.UILayerFront:
                fxInstance.transform.parent = m_fxHierarchyUIFront;
                break;
            case GameLayerType.UILayerNormal:
                fxInstance.transform.parent = m_fxHierarchyUI;
                break;
        }

        fxInstance.transform.localScale = Vector3.one;
        Vector3 tfOr = ResolveTransform(origin, gameLayerType == GameLayerType.GameLayer);
        fxInstance.transform.position = tfOr;
        fxInstance.transform.localRotation = Quaternion.identity;
        // Flattens the local z after the world position is set, so the effect sits on its parent's
        // plane.
        fxInstance.transform.localPosition = new Vector3(fxInstance.transform.localPosition.x, fxInstance.transform.localPosition.y, 0f);

        FXTrigger trigger = fxInstance.GetComponent<FXTrigger>();
        if (trigger != null)
        {
            Vector3 tOr = ResolveTransform(origin, gameLayerType == GameLayerType.GameLayer);
            Vector3 tDe = ResolveTransform(destination, gameLayerType == GameLayerType.GameLayer);

            // The trigger's endpoints take the parent's world z, so the effect travels in the
            // parent's plane.
            tDe.z = fxInstance.transform.parent.transform.position.z;
            tOr.z = fxInstance.transform.parent.transform.position.z;

            trigger.TriggerEffect(tOr, tDe, time, color, associatedValue);
        }

        LayerHelpers.SetLayerInChildren(fxInstance.transform.parent.gameObject.layer,  fxInstance.transform);

        // Checked because a pooled instance can be handed out again while still in the list.
        if (!m_currentFX.Contains(fxInstance))
        {
            m_currentFX.Add(fxInstance);
        }

        return fxInstance;
    }

    public void Clear()
    {
        foreach (GameObject go in m_currentFX)
        {
            // Only active objects are returned or destroyed. Inactive ones are simply dropped from
            // the list.
            if (go != null && go.activeSelf)
            {
                if (m_usePooling)
                {
                    PoolManager.Instance.ReturnToPool(go);
                }
                else
                {
                    Destroy(go);
                }
            }
        }
        m_currentFX.Clear();

    }


    void Update()
    {
        m_currentFX.RemoveAll(t => t == null);
    }

}
