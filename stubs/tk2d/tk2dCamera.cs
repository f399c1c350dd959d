// Stand-in for 2D Toolkit: the kit's camera (found by the layer its Camera views, extents from the screen size, one world unit a pixel) and the UI camera whose enabled state gates input.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    /// <summary>The first tk2dCamera in the scene whose Camera's culling mask takes in the layer, or null.</summary>
    public static tk2dCamera CameraForLayer(int layer)
    {
        foreach (tk2dCamera camera in FindObjectsOfType<tk2dCamera>())
        {
            if (ViewsLayer(camera, layer))
            {
                return camera;
            }
        }
        return null;
    }

    /// <summary>The kit draws pixel-perfect: its Camera is orthographic, one world unit a screen pixel.</summary>
    private void Awake()
    {
        Camera camera = GetComponent<Camera>();
        if (camera != null)
        {
            camera.orthographic = true;
            camera.orthographicSize = Screen.height * 0.5f;
        }
    }

    /// <summary>The area the camera shows: the whole screen, in pixels.</summary>
    public Rect ScreenExtents
    {
        get { return new Rect(0f, 0f, Screen.width, Screen.height); }
    }

    /// <summary>Whether the Camera on the holder's object draws the layer.</summary>
    internal static bool ViewsLayer(Component holder, int layer)
    {
        Camera camera = holder.GetComponent<Camera>();
        return camera != null && (camera.cullingMask & (1 << layer)) != 0;
    }
}

/// <summary>Marks a camera whose view takes UI input; disabling it stops presses on the layers it views.</summary>
public class tk2dUICamera : MonoBehaviour
{
}
