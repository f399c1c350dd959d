using UnityEngine;

/// <summary>
/// One harvest target in the HUD: the harvestable's icon, a number, and a tick once nothing is
/// left to collect. Each collection reported by the target's counter flies an effect from where it
/// happened to the icon. Set up again every frame by its owner, so it only reacts to changes.
/// </summary>
public class HarvestTypeDetails : MonoBehaviour
{
    [SerializeField]
    private tk2dSprite m_iconSprite;
    [SerializeField]
    private tk2dTextMesh m_countText;
    [SerializeField]
    private GameObject m_completeHierarchy;
    [SerializeField]
    private GameObject m_collectEffectPrefab;
    [SerializeField]
    private float m_collectEffectTime = 0.5f;

    private Harvestable m_harvestable;
    private int m_count = -1;
    private SmartCounter m_counter;

    /// <summary>
    /// A null harvestable hides the icon; a count of 0 shows the tick instead of the number.
    /// </summary>
    public void SetUpFor(Harvestable harvestable, int count, SmartCounter counter)
    {
        if (harvestable != m_harvestable || m_count < 0)
        {
            m_harvestable = harvestable;
            bool showIcon = harvestable != null && !string.IsNullOrEmpty(harvestable.GetTextureName());
            m_iconSprite.gameObject.SetActive(showIcon);
            if (showIcon)
            {
                m_iconSprite.SetSprite(harvestable.GetTextureName());
            }
        }

        if (count != m_count)
        {
            m_count = count;
            m_countText.text = count > 0 ? count.ToString() : string.Empty;
            m_countText.Commit();
            m_completeHierarchy.SetActive(count <= 0);
        }

        if (counter != m_counter)
        {
            Unhook();
            m_counter = counter;
            if (m_counter != null)
            {
                m_counter.OnValueChange += HandleValueChange;
            }
        }
    }

    private void HandleValueChange(int newValue, int change, bool reset, Transform origin, BoardEffects.EffectColor color)
    {
        if (!reset && change != 0 && origin != null && m_collectEffectPrefab != null && gameObject.activeInHierarchy)
        {
            EffectHelper.Instance.SpawnFX(m_collectEffectPrefab, origin, m_iconSprite.transform, color, m_collectEffectTime, EffectHelper.GameLayerType.UILayerNormal, 0);
        }
    }

    private void Unhook()
    {
        if (m_counter != null)
        {
            m_counter.OnValueChange -= HandleValueChange;
            m_counter = null;
        }
    }

    private void OnDestroy()
    {
        Unhook();
    }
}
