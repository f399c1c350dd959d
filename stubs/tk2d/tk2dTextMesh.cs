// Stand-in for 2D Toolkit: text meshes and font data, keeping the text, colour, font and scale that would be drawn.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    [SerializeField] private string m_text = "";
    [SerializeField] private Color m_color = Color.white;
    [SerializeField] private tk2dFontData m_font;
    [SerializeField] private Vector3 m_scale = Vector3.one;

    public string text
    {
        get { return m_text; }
        set { m_text = value ?? ""; }
    }

    public Color color
    {
        get { return m_color; }
        set { m_color = value; }
    }

    public tk2dFontData font
    {
        get { return m_font; }
        set { m_font = value; }
    }

    /// <summary>Rebuilds the mesh from the kept state; nothing is drawn here, so the kept text is already what shows.</summary>
    public void Commit()
    {
    }

    public void SetRescale(Vector3 scale)
    {
        m_scale = scale;
    }
}

/// <summary>A font's data; the material draws its glyphs.</summary>
public class tk2dFontData : MonoBehaviour
{
    [SerializeField] private Material m_material;

    public Material material
    {
        get { return m_material; }
    }
}
