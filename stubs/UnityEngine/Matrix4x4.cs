// Stand-in for the Unity engine: a 4x4 transformation matrix (scale, rotation, translation).
namespace UnityEngine
{
    /// <summary>
    /// Keeps only translation, rotation and scale, unlike Unity, which stores sixteen elements and
    /// can hold any 4x4 matrix.
    /// </summary>
    public struct Matrix4x4
    {
        public Vector3 Translation;
        public Quaternion Rotation;
        public Vector3 Scale;

        public static Matrix4x4 identity
        {
            get { return TRS(Vector3.zero, Quaternion.identity, Vector3.one); }
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            return new Matrix4x4 { Translation = pos, Rotation = q, Scale = s };
        }

        public Vector3 MultiplyPoint3x4(Vector3 point)
        {
            return Rotation * Vector3.Scale(Scale, point) + Translation;
        }
    }
}
