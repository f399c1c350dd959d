/*
 * Keeps the pre-game boost choice as one selected imp and its boost data, set only by the purchase
 * callback and cleared by RemoveBoost. ShowAvailableImps decides on each enable which imps show,
 * and each imp's button sends its tap to HandleImpClicked with that imp. A tap first refunds any
 * current choice, then opens the purchase sequence. The busy flag drops further taps until the
 * sequence succeeds or is cancelled.
 */
using System;
using UnityEngine;
using ZalviZo;

/// <summary>
/// The pre-game colour boost choice: one imp per colour boost, shown when the level offers that
/// boost and the player has reached its unlock level. Tapping an imp buys its boost and selects
/// it, replacing (and refunding) any other; tapping the selected imp again gives it back.
/// </summary>
public class BoostImpController : MonoBehaviour
{
    [Serializable]
    public class BoostImp
    {
        [SerializeField]
        public BoostType m_boostType;
        [SerializeField]
        public GameObject m_root;
        [SerializeField]
        public tk2dUIItem m_button;
        [SerializeField]
        public GameObject m_selectedHierarchy;
    }

    [SerializeField]
    private BoostImp[] m_imps;

    [SerializeField]
    private string m_selectAudioEvent;

    private BoostImp m_selectedImp;
    /// <summary>
    /// Set and cleared together with the selected imp, so RemoveBoost can hide that imp's marker
    /// whenever a boost is held.
    /// </summary>
    private PieceBiasBoostData m_selectedBoost;
    /// <summary>
    /// Raised while a purchase sequence is open, so a second tap can't start another purchase.
    /// </summary>
    private bool m_busy;

    private void Start()
    {
        foreach (BoostImp imp in m_imps)
        {
            // A per-iteration copy, so each lambda keeps its own imp.
            BoostImp tapped = imp;
            imp.m_button.OnClick += () => HandleImpClicked(tapped);
        }
    }

    private void OnEnable()
    {
        // Runs on each enable, so the shown imps follow the current level and player progress, and
        // the selected marker is restored.
        ShowAvailableImps();
    }

    /// <summary>
    /// Null when no boost is chosen.
    /// </summary>
    public PieceBiasBoostData GetSelectedBoost()
    {
        return m_selectedBoost;
    }

    /// <summary>
    /// Deselects the boost, with its audio when announce is set, and gives back what it cost when
    /// refund is set.
    /// </summary>
    public void RemoveBoost(bool announce, bool refund)
    {
        if (m_selectedBoost == null)
        {
            return;
        }

        if (refund)
        {
            Singleton<CurrencyManager>.Instance.AwardCurrency(m_selectedBoost.GetPurchaseCurrency(), m_selectedBoost.GetCost());
        }
        if (announce && !string.IsNullOrEmpty(m_selectAudioEvent))
        {
            WingroveAudio.WingroveRoot.Instance.PostEvent(m_selectAudioEvent);
        }

        m_selectedImp.m_selectedHierarchy.SetActive(false);
        m_selectedImp = null;
        m_selectedBoost = null;
    }

    private void ShowAvailableImps()
    {
        LevelReference level = Singleton<SelectedLevel>.Instance.Get();
        BoardTemplate board = level == null ? null : level.GetBoard();
        // Compared with UnlockLevel as one above CurrentLevel: with CurrentLevel 4, an imp
        // unlocking at 5 shows and one at 6 doesn't.
        int playerLevel = Singleton<SaveData>.Instance.StatusModel.CurrentLevel + 1;

        foreach (BoostImp imp in m_imps)
        {
            PieceBiasBoostData data = GetBoostData(imp);
            bool offered = false;
            if (board != null && data != null && data.PieceTypeREF != null && playerLevel >= data.UnlockLevel)
            {
                // The imp shows if any of the level's offered boosts has the same piece type as
                // its boost.
                foreach (PieceTypeReference available in board.m_availableBoostsForLevel)
                {
                    offered |= available != null && available.Get() != null && available.Get() == data.GetPieceType();
                }
            }
            imp.m_root.SetActive(offered);
            imp.m_selectedHierarchy.SetActive(imp == m_selectedImp);
        }
    }

    private void HandleImpClicked(BoostImp imp)
    {
        if (m_busy)
        {
            return;
        }

        if (imp == m_selectedImp)
        {
            RemoveBoost(true, true);
            return;
        }

        PieceBiasBoostData data = GetBoostData(imp);
        if (data == null)
        {
            return;
        }

        // The old boost is refunded before the new purchase; if that purchase is cancelled, the
        // player is left with none selected.
        RemoveBoost(false, true);
        m_busy = true;

        // The cost goes to analytics under its own currency only: a cost of 50 in soft currency
        // reports 50 beans and 0 gems.
        int beansCost = data.GetPurchaseCurrency() == PurchaseCurrency.SoftCurrency ? data.GetCost() : 0;
        int gemsCost = data.GetPurchaseCurrency() == PurchaseCurrency.HardCurrency ? data.GetCost() : 0;
        AmplitudeAnalytics.Instance.StartPurchaseBoost(data, beansCost, gemsCost);

        // Selection happens only here, once the purchase sequence reports success.
        Action<CompletedPurchaseData> onSuccess = (CompletedPurchaseData completed) =>
        {
            m_busy = false;
            m_selectedImp = imp;
            m_selectedBoost = data;
            imp.m_selectedHierarchy.SetActive(true);
            if (!string.IsNullOrEmpty(m_selectAudioEvent))
            {
                WingroveAudio.WingroveRoot.Instance.PostEvent(m_selectAudioEvent);
            }
        };
        Action onCancel = () =>
        {
            m_busy = false;
        };
        PurchaseSequenceController.Instance.BeginPurchaseSequence(null, data.GetPurchaseCurrency(), data.GetCost(), onSuccess, onCancel);
    }

    private static PieceBiasBoostData GetBoostData(BoostImp imp)
    {
        return Configuration.Current.BoostConfig.GetDataForBoostType(imp.m_boostType) as PieceBiasBoostData;
    }
}
