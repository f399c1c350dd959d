using System;
using UnityEngine;

/// <summary>
/// Sends a spawned effect from its origin to its destination over the given time, tinted with the
/// effect colour and showing its associated value, if it has a label for one.
/// </summary>
public class FXTrigger : MonoBehaviour
{
    [Serializable]
    public class ColourBinding
    {
        [SerializeField]
        public BoardEffects.EffectColor m_effectColor;
        [SerializeField]
        public Color m_color = Color.white;
    }

    [SerializeField]
    private ColourBinding[] m_colours;
    [SerializeField]
    private tk2dBaseSprite[] m_tintedSprites;
    [SerializeField]
    private tk2dTextMesh m_valueText;

    private Vector3 m_origin;
    private Vector3 m_destination;
    private float m_time;
    private float m_elapsed;
    private bool m_travelling;

    public void TriggerEffect(Vector3 origin, Vector3 destination, float time, BoardEffects.EffectColor color, int associatedValue)
    {
        m_origin = origin;
        m_destination = destination;
        m_time = time;
        m_elapsed = 0f;
        // A time of zero or less places the effect at its destination at once and keeps Update
        // from dividing by it.
        m_travelling = time > 0f;
        transform.position = m_travelling ? origin : destination;

        if (m_colours != null && m_tintedSprites != null)
        {
            // Every matching binding is applied, so the last match wins. With no match, the
            // sprites keep their earlier tint.
            foreach (ColourBinding binding in m_colours)
            {
                if (binding.m_effectColor == color)
                {
                    foreach (tk2dBaseSprite sprite in m_tintedSprites)
                    {
                        sprite.color = binding.m_color;
                    }
                }
            }
        }

        if (m_valueText != null)
        {
            // A value of 0 shows no text.
            m_valueText.text = associatedValue != 0 ? associatedValue.ToString() : string.Empty;
        }
    }

    private void Update()
    {
        if (!m_travelling)
        {
            return;
        }

        m_elapsed += Time.deltaTime;
        // Clamped so a long frame ends exactly on the destination: 0.6s elapsed of 0.5 gives t =
        // 1.
        float t = Mathf.Clamp01(m_elapsed / m_time);
        transform.position = Vector3.Lerp(m_origin, m_destination, t);
        if (t >= 1f)
        {
            m_travelling = false;
        }
    }
}
