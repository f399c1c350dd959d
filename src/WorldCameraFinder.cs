using UnityEngine;
using ZalviZo;

/// <summary>
/// Gives scripts the camera that draws the 3D world (the map), wherever it sits in the scene.
/// </summary>
public class WorldCameraFinder : Singleton<WorldCameraFinder>
{
    /// <summary>The world camera; the camera on this object when unset.</summary>
    [SerializeField]
    private Camera m_camera;

    public Camera GetCamera()
    {
        if (m_camera == null)
        {
            m_camera = GetComponent<Camera>();
        }
        return m_camera;
    }
}
