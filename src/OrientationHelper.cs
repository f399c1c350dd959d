using UnityEngine;

public static class OrientationHelper
{
    /// <summary>
    /// The way up the screen is held, read from the shape of the camera's view: taller than wide
    /// is portrait, otherwise landscape.
    /// </summary>
    public static DeviceOrientation GetOrientationFromTk2dCamera(tk2dCamera camera)
    {
        Rect extents = camera.ScreenExtents;
        return extents.height > extents.width ? DeviceOrientation.Portrait : DeviceOrientation.LandscapeLeft;
    }
}
