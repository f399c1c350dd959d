using System;
using UnityEngine;

/// <summary>
/// The cauldron that shows the combo in progress: the reward icon, a fill level in the combo
/// colour, and the spot combo effects fly from. Level 0 is empty and -1 is cleared, icon included.
/// </summary>
public class ComboCauldronCharacter : MonoBehaviour
{
    [Serializable]
    public class ColourSprites
    {
        [SerializeField]
        public BoardEffects.EffectColor m_effectColor;
        [SerializeField]
        public string m_liquidSpriteName;
        [SerializeField]
        public string m_cauldronSpriteName;
    }

    [SerializeField]
    private tk2dSprite m_iconSprite;
    [SerializeField]
    private tk2dSprite m_cauldronSprite;
    [SerializeField]
    private string m_defaultCauldronSpriteName;

    /// <summary>
    /// One liquid sprite per fill level, the first shown from level 1.
    /// </summary>
    [SerializeField]
    private tk2dSprite[] m_fillLevels;
    [SerializeField]
    private ColourSprites[] m_colourSprites;
    [SerializeField]
    private Transform m_boltEffectSource;

    public Transform GetBoltEffectSource()
    {
        return m_boltEffectSource;
    }

    public void SetIconSprite(string spriteName)
    {
        bool show = !string.IsNullOrEmpty(spriteName);
        m_iconSprite.gameObject.SetActive(show);
        if (show)
        {
            m_iconSprite.SetSprite(spriteName);
        }
    }

    public void SetFillLevel(int level, BoardEffects.EffectColor color)
    {
        ColourSprites colour = GetColourSprites(color);
        for (int i = 0; i < m_fillLevels.Length; ++i)
        {
            bool show = i < level;
            m_fillLevels[i].gameObject.SetActive(show);
            if (show && colour != null && !string.IsNullOrEmpty(colour.m_liquidSpriteName))
            {
                m_fillLevels[i].SetSprite(colour.m_liquidSpriteName);
            }
        }

        if (level < 0)
        {
            m_iconSprite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The super combo look: the cauldron itself takes the combo colour.
    /// </summary>
    public void SetSprites(BoardEffects.EffectColor color)
    {
        ColourSprites colour = GetColourSprites(color);
        if (colour != null && !string.IsNullOrEmpty(colour.m_cauldronSpriteName))
        {
            m_cauldronSprite.SetSprite(colour.m_cauldronSpriteName);
        }
    }

    public void SetSpritesDefault()
    {
        if (!string.IsNullOrEmpty(m_defaultCauldronSpriteName))
        {
            m_cauldronSprite.SetSprite(m_defaultCauldronSpriteName);
        }
    }

    private ColourSprites GetColourSprites(BoardEffects.EffectColor color)
    {
        foreach (ColourSprites colour in m_colourSprites)
        {
            if (colour.m_effectColor == color)
            {
                return colour;
            }
        }
        return null;
    }
}
