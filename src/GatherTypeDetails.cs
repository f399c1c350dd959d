/*
 * Shows a gathering target's sprite, a count and a progress bar measured against the largest
 * reward tier, fed by a SmartCounter's OnValueChange event. Setup drops any earlier counter,
 * subscribes to the new one and snaps the display to its current value. Later changes only move
 * the target value, and Update runs the shown number towards it, except that a reset snaps at
 * once. OnDestroy unsubscribes.
 */
using UnityEngine;

/// <summary>
/// The team gathering panel: what to gather, how many have been gathered and the progress towards
/// the highest reward tier. The shown count runs up to each new value rather than jumping, and
/// IsUpdating reports while it does.
/// </summary>
public class GatherTypeDetails : MonoBehaviour
{
    [SerializeField]
    private tk2dSprite m_targetSprite;
    [SerializeField]
    private tk2dTextMesh m_countText;
    [SerializeField]
    private tk2dUIProgressBar m_progressBar;

    /// <summary>
    /// Counts shown per second while running up.
    /// </summary>
    [SerializeField]
    private float m_countsPerSecond = 10f;

    private SmartCounter m_counter;
    private int m_highestTarget;
    private float m_shownValue;
    private int m_targetValue;

    public void Setup(GameRules.RuleData.GatherTarget gatherTarget, SmartCounter counter)
    {
        Unhook();
        m_counter = counter;
        m_counter.OnValueChange += HandleValueChange;

        // Only the first gather target's sprite is shown; with no targets or no texture name the
        // sprite is hidden.
        Harvestable target = gatherTarget.m_gatherTargetREFs.Length > 0 ? gatherTarget.m_gatherTargetREFs[0].Get() : null;
        bool showTarget = target != null && !string.IsNullOrEmpty(target.GetTextureName());
        m_targetSprite.gameObject.SetActive(showTarget);
        if (showTarget)
        {
            m_targetSprite.SetSprite(target.GetTextureName());
        }

        m_highestTarget = 0;
        foreach (GameRules.RuleData.GatherTarget.RewardTier tier in gatherTarget.m_rewardTiers)
        {
            // The bar's full length is the largest tier target, not the last one: tiers 5, 20 and
            // 12 give 20.
            m_highestTarget = Mathf.Max(m_highestTarget, tier.m_target);
        }

        m_targetValue = counter.Get();
        m_shownValue = m_targetValue;
        Show();
    }

    public bool IsUpdating()
    {
        // Rounding ends the run-up within half a count: a shown value of 6.6 against a target of 7
        // counts as done.
        return Mathf.RoundToInt(m_shownValue) != m_targetValue;
    }

    private void HandleValueChange(int newValue, int change, bool reset, Transform origin, BoardEffects.EffectColor color)
    {
        m_targetValue = newValue;
        if (reset)
        {
            m_shownValue = newValue;
            Show();
        }
    }

    private void Update()
    {
        if (IsUpdating())
        {
            // At 10 counts per second and 0.05 s per frame, the value moves 0.5 per frame and
            // never passes the target.
            m_shownValue = Mathf.MoveTowards(m_shownValue, m_targetValue, m_countsPerSecond * Time.deltaTime);
            Show();
        }
    }

    private void Show()
    {
        int shown = Mathf.RoundToInt(m_shownValue);
        m_countText.text = shown.ToString();
        m_countText.Commit();
        // The bar stays full once the count passes the highest tier, and empty when there are no
        // tiers.
        m_progressBar.Value = m_highestTarget > 0 ? Mathf.Clamp01((float)shown / m_highestTarget) : 0f;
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
