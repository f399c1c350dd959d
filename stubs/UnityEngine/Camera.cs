// Stand-in for the Unity engine: cameras that draw nothing but project points between the world and the screen for real (perspective or orthographic).
using System;

namespace UnityEngine
{
    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; }
        public Vector3 direction { get; }
    }

    /// <summary>
    /// Looks along its transform's forward axis. The projection settings are serialized fields that a
    /// scene sets by name (m_orthographic, m_orthographicSize, m_fieldOfView, m_nearClipPlane,
    /// m_farClipPlane, m_rect as a fraction of the screen, m_cullingMask). Screen points are in pixels from the
    /// bottom left of the screen (or of the target texture), with z the distance in front of the camera.
    /// </summary>
    public class Camera : Behaviour
    {
        [SerializeField] private bool m_orthographic;
        [SerializeField] private float m_orthographicSize = 5f;
        [SerializeField] private float m_fieldOfView = 60f;
        [SerializeField] private float m_nearClipPlane = 0.3f;
        [SerializeField] private float m_farClipPlane = 1000f;
        [SerializeField] private Rect m_rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] private Color m_backgroundColor = Color.black;
        [SerializeField] private RenderTexture m_targetTexture;
        [SerializeField] private int m_cullingMask = -1;

        /// <summary>The layers the camera views, one bit a layer (all of them unless a scene says otherwise).</summary>
        public int cullingMask
        {
            get { return m_cullingMask; }
        }

        public bool orthographic
        {
            get { return m_orthographic; }
            set { m_orthographic = value; }
        }

        public float orthographicSize
        {
            get { return m_orthographicSize; }
            set { m_orthographicSize = value; }
        }

        public float nearClipPlane
        {
            get { return m_nearClipPlane; }
        }

        public float farClipPlane
        {
            get { return m_farClipPlane; }
        }

        public Color backgroundColor
        {
            get { return m_backgroundColor; }
            set { m_backgroundColor = value; }
        }

        public RenderTexture targetTexture
        {
            get { return m_targetTexture; }
        }

        /// <summary>Draws nothing: the target texture is left cleared to the background colour.</summary>
        public void Render()
        {
            if (m_targetTexture != null)
            {
                m_targetTexture.m_contents = m_backgroundColor;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtentsAt(local.z);
            Rect pixels = PixelRect();
            float x = half.x != 0f ? local.x / half.x : 0f;
            float y = half.y != 0f ? local.y / half.y : 0f;
            return new Vector3(pixels.x + (x + 1f) * 0.5f * pixels.width, pixels.y + (y + 1f) * 0.5f * pixels.height, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect pixels = PixelRect();
            float x = pixels.width > 0f ? (position.x - pixels.x) / pixels.width * 2f - 1f : 0f;
            float y = pixels.height > 0f ? (position.y - pixels.y) / pixels.height * 2f - 1f : 0f;
            Vector2 half = HalfExtentsAt(position.z);
            Vector3 local = new Vector3(x * half.x, y * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>The ray from the near plane through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, m_nearClipPlane));
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, m_farClipPlane));
            return new Ray(near, far - near);
        }

        /// <summary>The camera's part of the screen (or of its target texture), in pixels.</summary>
        private Rect PixelRect()
        {
            float width = m_targetTexture != null ? m_targetTexture.width : Screen.width;
            float height = m_targetTexture != null ? m_targetTexture.height : Screen.height;
            return new Rect(m_rect.x * width, m_rect.y * height, m_rect.width * width, m_rect.height * height);
        }

        /// <summary>Half the width and height of the view, in world units, at the given distance.</summary>
        private Vector2 HalfExtentsAt(float distance)
        {
            Rect pixels = PixelRect();
            float aspect = pixels.height > 0f ? pixels.width / pixels.height : 1f;
            float halfHeight = m_orthographic ? m_orthographicSize : distance * (float)Math.Tan(m_fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * aspect, halfHeight);
        }
    }
}
