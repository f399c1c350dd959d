// Stand-in for 2D Toolkit: sprites (name, colour, clip rectangle), the sprite built from a texture, and the frame animator, as kept state.
using System;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField] private string m_spriteName = "";
    [SerializeField] private Color m_color = Color.white;

    public Color color
    {
        get { return m_color; }
        set { m_color = value; }
    }

    /// <summary>The name of the sprite shown (for the Player's screen).</summary>
    public string SpriteName
    {
        get { return m_spriteName; }
    }

    /// <summary>Shows the sprite of this name from the sprite's collection.</summary>
    public void SetSprite(string spriteName)
    {
        m_spriteName = spriteName ?? "";
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
}

public class tk2dClippedSprite : tk2dBaseSprite
{
    /// <summary>The part of the sprite drawn, in 0..1 of its width and height.</summary>
    [SerializeField] private Rect m_clipRect = new Rect(0f, 0f, 1f, 1f);

    public Rect ClipRect
    {
        get { return m_clipRect; }
        set { m_clipRect = value; }
    }
}

/// <summary>A sprite made from a single texture; ForceBuild remakes the sprite of its object from the texture now set.</summary>
public class tk2dSpriteFromTexture : MonoBehaviour
{
    [SerializeField] private Texture m_texture;

    public Texture texture
    {
        get { return m_texture; }
        set { m_texture = value; }
    }

    public void ForceBuild()
    {
        tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
        if (sprite != null)
        {
            sprite.SetSprite(m_texture != null ? m_texture.name : "");
        }
    }
}

/// <summary>An animation clip: the names of the sprites shown in turn, at a rate in frames a second.</summary>
[Serializable]
public class tk2dSpriteAnimationClip
{
    public string[] frames = new string[0];
    public float fps = 30f;
}

/// <summary>Shows the frames of its default clip on the tk2dBaseSprite of its object.</summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
    [SerializeField] private tk2dSpriteAnimationClip m_defaultClip = new tk2dSpriteAnimationClip();
    private int m_frame;
    private bool m_playing;
    private float m_frameTime;

    public tk2dSpriteAnimationClip DefaultClip
    {
        get { return m_defaultClip; }
    }

    /// <summary>Plays the default clip once from its first frame.</summary>
    public void Play()
    {
        m_playing = true;
        m_frameTime = 0f;
        ShowFrame(0);
    }

    /// <summary>Shows one frame of the default clip (clamped to the clip).</summary>
    public void SetFrame(int frame)
    {
        ShowFrame(frame);
    }

    private void Update()
    {
        if (!m_playing || m_defaultClip.fps <= 0f)
        {
            return;
        }
        m_frameTime += Time.deltaTime;
        float frameLength = 1f / m_defaultClip.fps;
        while (m_playing && m_frameTime >= frameLength)
        {
            m_frameTime -= frameLength;
            if (m_frame + 1 >= m_defaultClip.frames.Length)
            {
                m_playing = false;
            }
            else
            {
                ShowFrame(m_frame + 1);
            }
        }
    }

    private void ShowFrame(int frame)
    {
        m_frame = Mathf.Clamp(frame, 0, Mathf.Max(0, m_defaultClip.frames.Length - 1));
        tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
        if (sprite != null && m_frame < m_defaultClip.frames.Length)
        {
            sprite.SetSprite(m_defaultClip.frames[m_frame]);
        }
    }
}
