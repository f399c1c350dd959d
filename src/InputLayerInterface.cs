using System;
using System.Collections.Generic;
using UnityEngine;
using ZalviZo;

/// <summary>
/// Blocks and allows the player's input. A press reaches a tk2dUIItem only while its collider is
/// enabled and the tk2dUICamera viewing its layer is enabled, so layers are blocked by disabling
/// their UI cameras and single buttons by disabling their colliders.
/// Layer locks are counted: input comes back when every Disable call has had its Enable call.
/// </summary>
public class InputLayerInterface : Singleton<InputLayerInterface>
{
    /// <summary>The input layers that can be blocked on their own.</summary>
    public enum InputLayer
    {
        PopupUI
    }

    [Serializable]
    private class LayerCamera
    {
        [SerializeField]
        public InputLayer m_layer;
        [SerializeField]
        public tk2dUICamera m_camera;
    }

    /// <summary>The UI cameras that take each layer's input.</summary>
    [SerializeField]
    private LayerCamera[] m_layerCameras;

    private int m_allLayersLocks;
    private readonly Dictionary<InputLayer, int> m_layerLocks = new Dictionary<InputLayer, int>();

    /// <summary>The cameras this component switched off, and so the only ones it switches back on.</summary>
    private readonly List<tk2dUICamera> m_disabledCameras = new List<tk2dUICamera>();

    public void DisableAllLayers()
    {
        m_allLayersLocks++;
        ApplyCameraStates();
    }

    public void EnableAllLayers()
    {
        if (m_allLayersLocks > 0)
        {
            m_allLayersLocks--;
        }
        ApplyCameraStates();
    }

    public void DisableLayerInput(InputLayer layer)
    {
        m_layerLocks[layer] = GetLayerLocks(layer) + 1;
        ApplyCameraStates();
    }

    public void EnableLayerInput(InputLayer layer)
    {
        int locks = GetLayerLocks(layer);
        if (locks > 0)
        {
            m_layerLocks[layer] = locks - 1;
        }
        ApplyCameraStates();
    }

    public void DisableCollider(Collider collider, bool debug = false)
    {
        SetColliderEnabled(collider, false, debug);
    }

    public void EnableCollider(Collider collider, bool debug = false)
    {
        SetColliderEnabled(collider, true, debug);
    }

    private void SetColliderEnabled(Collider collider, bool colliderEnabled, bool debug)
    {
        if (collider == null)
        {
            return;
        }
        collider.enabled = colliderEnabled;
        if (debug)
        {
            DebugLog.Log("[InputLayerInterface] " + (colliderEnabled ? "Enabled" : "Disabled") + " collider on " + collider.name);
        }
    }

    private void Update()
    {
        // While input is blocked, UI cameras that appear or are switched on are blocked too.
        if (m_allLayersLocks > 0 || m_disabledCameras.Count > 0)
        {
            ApplyCameraStates();
        }
    }

    private int GetLayerLocks(InputLayer layer)
    {
        int locks;
        return m_layerLocks.TryGetValue(layer, out locks) ? locks : 0;
    }

    private bool IsCameraBlocked(tk2dUICamera uiCamera)
    {
        if (m_allLayersLocks > 0)
        {
            return true;
        }
        if (m_layerCameras != null)
        {
            foreach (LayerCamera layerCamera in m_layerCameras)
            {
                if (layerCamera.m_camera == uiCamera && GetLayerLocks(layerCamera.m_layer) > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private void ApplyCameraStates()
    {
        List<tk2dUICamera> cameras = new List<tk2dUICamera>(FindObjectsOfType<tk2dUICamera>());
        foreach (tk2dUICamera uiCamera in m_disabledCameras)
        {
            if (!cameras.Contains(uiCamera))
            {
                cameras.Add(uiCamera);
            }
        }
        if (m_layerCameras != null)
        {
            foreach (LayerCamera layerCamera in m_layerCameras)
            {
                if (layerCamera.m_camera != null && !cameras.Contains(layerCamera.m_camera))
                {
                    cameras.Add(layerCamera.m_camera);
                }
            }
        }

        foreach (tk2dUICamera uiCamera in cameras)
        {
            if (uiCamera == null)
            {
                continue;
            }
            if (IsCameraBlocked(uiCamera))
            {
                if (uiCamera.enabled)
                {
                    uiCamera.enabled = false;
                    if (!m_disabledCameras.Contains(uiCamera))
                    {
                        m_disabledCameras.Add(uiCamera);
                    }
                }
            }
            else if (m_disabledCameras.Contains(uiCamera))
            {
                uiCamera.enabled = true;
                m_disabledCameras.Remove(uiCamera);
            }
        }
        m_disabledCameras.RemoveAll(uiCamera => uiCamera == null);
    }
}
