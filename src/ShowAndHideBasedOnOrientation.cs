using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows this object's hierarchy only in the orientations it is meant for. Hiding disables the
/// renderers and colliders rather than the objects, so the scripts underneath keep running, and
/// showing enables again only what hiding disabled. After children are added or switched on,
/// ForceRefresh hides them too if need be.
/// </summary>
public class ShowAndHideBasedOnOrientation : MonoBehaviour
{
    [SerializeField]
    private bool m_showInPortrait = true;

    [SerializeField]
    private bool m_showInLandscape = true;

    /// <summary>The camera whose view gives the orientation; the one viewing this object's layer when unset.</summary>
    [SerializeField]
    private tk2dCamera m_camera;

    private bool m_isShowing = true;

    /// <summary>What hiding switched off, so showing switches back on only those.</summary>
    private readonly List<Renderer> m_hiddenRenderers = new List<Renderer>();
    private readonly List<Collider> m_hiddenColliders = new List<Collider>();

    private void Awake()
    {
        if (m_camera == null)
        {
            m_camera = tk2dCamera.CameraForLayer(gameObject.layer);
            if (m_camera == null)
            {
                DebugLog.LogWarning("ShowAndHideBasedOnOrientation :: GameObject " + gameObject.name + " is on layer " + gameObject.layer + ", which has no tk2dCamera currently viewing it; it is always shown.");
            }
        }
    }

    private void Start()
    {
        ForceRefresh();
    }

    private void Update()
    {
        if (GetShouldShowNow() != m_isShowing)
        {
            ForceRefresh();
        }
    }

    /// <summary>Whether the hierarchy should be shown in the orientation the screen has now.</summary>
    public bool GetShouldShowNow()
    {
        if (m_camera == null)
        {
            return true;
        }
        DeviceOrientation orientation = OrientationHelper.GetOrientationFromTk2dCamera(m_camera);
        bool portrait = orientation == DeviceOrientation.Portrait || orientation == DeviceOrientation.PortraitUpsideDown;
        return portrait ? m_showInPortrait : m_showInLandscape;
    }

    /// <summary>Shows or hides the whole hierarchy now, as the orientation asks.</summary>
    public void ForceRefresh()
    {
        m_isShowing = GetShouldShowNow();
        if (m_isShowing)
        {
            foreach (Renderer hiddenRenderer in m_hiddenRenderers)
            {
                if (hiddenRenderer != null)
                {
                    hiddenRenderer.enabled = true;
                }
            }
            foreach (Collider hiddenCollider in m_hiddenColliders)
            {
                if (hiddenCollider != null)
                {
                    hiddenCollider.enabled = true;
                }
            }
            m_hiddenRenderers.Clear();
            m_hiddenColliders.Clear();
        }
        else
        {
            foreach (Renderer childRenderer in GetComponentsInChildren<Renderer>(true))
            {
                if (childRenderer.enabled)
                {
                    childRenderer.enabled = false;
                    m_hiddenRenderers.Add(childRenderer);
                }
            }
            foreach (Collider childCollider in GetComponentsInChildren<Collider>(true))
            {
                if (childCollider.enabled)
                {
                    childCollider.enabled = false;
                    m_hiddenColliders.Add(childCollider);
                }
            }
        }
    }
}
