using System;
using UnityEngine;

/// <summary>
/// Plays the board's one-shot visual effects. Each effect type is bound to an effect prefab, which
/// is spawned on the game layer at the given transform and tinted with the piece colour.
/// </summary>
public class BoardEffects : ZalviZo.Singleton<BoardEffects>
{
    public enum EffectColor
    {
        None,
        Red,
        Orange,
        Yellow,
        Green,
        Blue,
        Purple,
        White,
    }

    public enum EffectType
    {
        None,
        PieceDestroyed,
        PieceDamaged,
        PieceCreated,
        SpaceChanged,
        BlockerDestroyed,
        StripedHorizontal,
        StripedVertical,
        Glowing,
        Opal,
        BombTickDown,
        BombExplode,
        UseHammerBoost,
    }

    [Serializable]
    public class EffectBinding
    {
        [SerializeField]
        public EffectType m_effectType;
        [SerializeField]
        public GameObject m_effectPrefab;
    }

    [SerializeField]
    private EffectBinding[] m_effects;

    /// <summary>
    /// Returns the spawned effect, or null when the type is None or has no prefab bound; the
    /// rainbow clear reads its bolt stream from the returned object.
    /// </summary>
    public GameObject DoEffect(EffectType effectType, Transform at, EffectColor color = EffectColor.None)
    {
        if (effectType == EffectType.None || at == null || m_effects == null)
        {
            return null;
        }

        foreach (EffectBinding binding in m_effects)
        {
            if (binding != null && binding.m_effectType == effectType && binding.m_effectPrefab != null)
            {
                return EffectHelper.Instance.SpawnFX(binding.m_effectPrefab, at, at, color, 0f, EffectHelper.GameLayerType.GameLayer, 0);
            }
        }
        return null;
    }
}
