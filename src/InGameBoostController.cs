/*
 * Tracks the single active in-game boost and the board's space selection state. Selection requests
 * run as coroutines queued by m_busy. Choosing the active boost again, or passing null,
 * deactivates it. A boost that is still recharging deactivates the current one and opens a
 * recharge-or-purchase popup. Any other boost goes through DoSelectBoost, which swaps boosts.
 * Activation is free once a boost has recharged; otherwise it starts a purchase and activates only
 * on success. Deactivating a boost that had not recharged awards its cost back, while
 * BoostComplete clears the boost without a refund. The status bar shows the relevant currency
 * around each change.
 */
using UnityEngine;
using System.Collections;
using ZalviZo;
using WingroveAudio;

public class InGameBoostController : Singleton<InGameBoostController>
{
    [SerializeField]
    private GameBoard m_boardController;

    /// <summary>
    /// GameBoardSpace only tests for NotSelectingSpace; any other value sends presses to
    /// SelectSpace.
    /// </summary>
    public enum SpaceSelectionStates
    {
        NotSelectingSpace,
        SelectingFirstSpace,
        FirstSpaceSelected,
        SelectingSecondSpace,
        SecondSpaceSelected,
    }
    /// <summary>
    /// Starts as NotSelectingSpace, the enum's zero value.
    /// </summary>
    private SpaceSelectionStates m_spaceSelectionState;

    public SpaceSelectionStates GetSpaceSelectionState()
    {
        return m_spaceSelectionState;
    }

    public void SetSpaceSelectionState(SpaceSelectionStates newState)
    {
        m_spaceSelectionState = newState;
    }

    [SerializeField] private GameObject m_rechargeOrPurchaseBoostPopup;

    /// <summary>
    /// Purchase details of the active boost, set in the purchase success callback and reported by
    /// BoostComplete.
    /// </summary>
    private bool m_activeBoostWasPurchased;
    private int m_beansChargedForMostRecentPurchase;
    private int m_gemsChargedForMostRecentPurchase;

    private InGameBoost m_activeBoost;

    public void SetInGameBoostSelected(InGameBoost boost)
    {
        StartCoroutine(DoInGameBoostSelect(boost));
    }

    [SerializeField] private float m_gemDisplayShowDelay = 0.2f;
    [SerializeField] private float m_gemDisplayWaitDelay = 3;

    /// <summary>
    /// Queues selection requests: a waiting DoInGameBoostSelect polls once per frame until this
    /// clears. It is released before the status bar hide delay, so the next request can run while
    /// currency is still shown.
    /// </summary>
    private bool m_busy;

    private IEnumerator DoInGameBoostSelect(InGameBoost boost)
    {
        while (m_busy)
        {
            yield return null;
        }
        m_busy = true;

        // Selecting the active boost again toggles it off; a null boost while one is active also
        // deactivates it.
        bool boostIsActiveBoost = m_activeBoost != null && m_activeBoost == boost;
        bool isDeactivatingBoost = m_activeBoost != null && boost == null;
        if (boostIsActiveBoost || isDeactivatingBoost)
        {
            // GetShowType is evaluated before deactivation, so it includes the currency of the
            // boost being turned off.
            StatusBarDisplayer.Instance.Show(GetShowType(boost));

            yield return new WaitForSeconds(m_gemDisplayShowDelay);

            DeactivateBoost();

            m_busy = false;

            //have the gems remain on for a few seconds
            yield return new WaitForSeconds(m_gemDisplayWaitDelay);

            StatusBarDisplayer.Instance.Hide(GetShowType(boost));
        }
        else if(boost != null)
        {
            BoostType boostType = boost.GetBoostData().GetBoostType();
            SaveData saveData = SaveData.Instance;
            bool boostIsRecharging = saveData.BoostModel.BoostIsRecharging(boostType);
            // The popup's completion starts DoSelectBoost directly rather than through the m_busy
            // wait loop.
            if (boostIsRecharging)
            {
                DeactivateBoost();

                UIPopupData popupData = new UIPopupData();
                popupData.PopupStartCallback = (UIPopUp obj) =>
                {
                    obj.GetComponent<RechargeOrPurchaseBoostPopup>().Setup(boost, () =>
                    {
                        StartCoroutine(DoSelectBoost(boost));
                    });
                };
                UIPopupManager.Instance.DisplayPopup(m_rechargeOrPurchaseBoostPopup, popupData);
            }
            else
            {
                // DoSelectBoost clears m_busy partway through; the assignment below clears it
                // again when the request finishes.
                yield return StartCoroutine(DoSelectBoost(boost));
            }
        }
        m_busy = false;
    }

    /// <summary>
    /// The order is: show currency, wait briefly, deactivate the current boost (refunding it if it
    /// was paid), activate the new one, release m_busy, then hide after the longer delay.
    /// </summary>
    private IEnumerator DoSelectBoost(InGameBoost boost)
    {
        //show the proper gem amount
        StatusBarDisplayer.Instance.Show(GetShowType(boost));

        yield return new WaitForSeconds(m_gemDisplayShowDelay);

        DeactivateBoost();

        ActivateBoost(boost);

        m_busy = false;

        //have the gems remain on for a few seconds
        yield return new WaitForSeconds(m_gemDisplayWaitDelay);

        StatusBarDisplayer.Instance.Hide(GetShowType(boost));
    }


    /// <summary>
    /// Combines flags for the new boost and the active one; any currency other than hard maps to
    /// Beans. Example: a soft-currency new boost with a hard-currency active boost gives Beans |
    /// Gems, and with both null the result is Gems.
    /// </summary>
    private StatusBarDisplayer.ShowType GetShowType(InGameBoost boost)
    {
        StatusBarDisplayer.ShowType showType = StatusBarDisplayer.ShowType.Gems;
        if (boost != null)
        {
            if (boost.GetBoostData().GetPurchaseCurrency() == PurchaseCurrency.HardCurrency)
            {
                showType = StatusBarDisplayer.ShowType.Gems;
            }
            else
            {
                showType = StatusBarDisplayer.ShowType.Beans;
            }
        }
        if (m_activeBoost != null)
        {
            if (m_activeBoost.GetBoostData().GetPurchaseCurrency() == PurchaseCurrency.HardCurrency)
            {
                showType |= StatusBarDisplayer.ShowType.Gems;
            }
            else
            {
                showType |= StatusBarDisplayer.ShowType.Beans;
            }
        }
        return showType;
    }

    public bool IsCurrentBoostSelected(InGameBoost boostType)
    {
        return m_activeBoost == boostType;
    }

    /// <summary>
    /// Called when a boost finishes its effect. It reports a completed purchase if the boost was
    /// bought, stops the boost audio and clears the boost. It neither calls Cancel nor refunds,
    /// unlike DeactivateBoost.
    /// </summary>
    public void BoostComplete()
    {
        if(m_activeBoostWasPurchased && m_activeBoost != null)
        {
            AmplitudeAnalytics.Instance.CompletePurchaseBoost(m_activeBoost.GetBoostData(), m_beansChargedForMostRecentPurchase, m_gemsChargedForMostRecentPurchase);
        }

        WingroveRoot.Instance.PostEvent("INGAMEBOOSTSTOP");
        WingroveRoot.Instance.PostEvent("OUTOFMOVESOFF");
        m_activeBoost = null;
    }

    /// <summary>
    /// Requires an active boost; GameBoardSpace calls this whenever the selection state is not
    /// NotSelectingSpace.
    /// </summary>
    public void SelectSpace(GameBoardSpace space)
    {
        m_activeBoost.HandleSpaceSelected(space);
    }

    public bool GetShouldButtonsBeEnabled()
    {
        return (m_boardController.IsInteractive() || BoardTutorialRunner.Instance.GetIsTutorialRunning());
    }

    /// <summary>
    /// Does nothing if a boost is already active or the boost is null, which is why DoSelectBoost
    /// deactivates first.
    /// </summary>
    private void ActivateBoost(InGameBoost boost)
    {
        if (m_activeBoost == null && boost != null)
        {
            BoostData boostData = boost.GetBoostData();

            BoostType boostType = boostData.GetBoostType();
            bool boostWasRecharged = SaveData.Instance.BoostModel.BoostHasRecharged(boostType);
            if (boostWasRecharged)
            {
                m_activeBoost = boost;
                m_activeBoost.Activate();

                m_activeBoostWasPurchased = false;

                WingroveRoot.Instance.PostEvent("INGAMEBOOSTACTIVE");
                WingroveRoot.Instance.PostEvent("OUTOFMOVESON");
            }
            else
            {
                // Activation happens only when the purchase succeeds; the charged amounts are kept
                // for the analytics report in BoostComplete.
                System.Action<CompletedPurchaseData> onSuccess = (CompletedPurchaseData completedPurchaseData) =>
                {
                    m_activeBoost = boost;
                    m_activeBoost.Activate();

                    m_activeBoostWasPurchased = true;

                    m_beansChargedForMostRecentPurchase = completedPurchaseData.BeansCharged;
                    m_gemsChargedForMostRecentPurchase = completedPurchaseData.GemsCharged;
                    
                    WingroveRoot.Instance.PostEvent("INGAMEBOOSTACTIVE");
                    WingroveRoot.Instance.PostEvent("OUTOFMOVESON");
                };
                // If the purchase is cancelled while the boost is recharging, the
                // recharge-or-purchase popup is offered again; otherwise no boost is left active.
                System.Action onCancel = () =>
                {
                    if (SaveData.Instance.BoostModel.BoostIsRecharging(boost.GetBoostData().GetBoostType()))
                    {
                        DeactivateBoost();

                        UIPopupData popupData = new UIPopupData();
                        popupData.PopupStartCallback = (UIPopUp obj) =>
                        {
                            obj.GetComponent<RechargeOrPurchaseBoostPopup>().Setup(boost, () =>
                            {
                                StartCoroutine(DoSelectBoost(boost));
                            });
                        };
                        UIPopupManager.Instance.DisplayPopup(m_rechargeOrPurchaseBoostPopup, popupData);
                    }
                }; 
                // The cost is split by currency for analytics. Example: a soft-currency cost of 50
                // gives beans 50 and gems 0.
                int beansCost = boostData.GetPurchaseCurrency() == PurchaseCurrency.SoftCurrency ? boostData.GetCost() : 0;
                int gemsCost = boostData.GetPurchaseCurrency() == PurchaseCurrency.HardCurrency ? boostData.GetCost() : 0;
                AmplitudeAnalytics.Instance.StartPurchaseBoost(boostData, beansCost, gemsCost);
                
                PurchaseSequenceController.Instance.BeginPurchaseSequence(null, boostData.GetPurchaseCurrency(), boostData.GetCost(), onSuccess, onCancel);
            }
        }
    }

    /// <summary>
    /// No-op when nothing is active. A boost that had not recharged was paid for, so its cost is
    /// awarded back before Cancel runs and the boost is cleared.
    /// </summary>
    private void DeactivateBoost()
    {
        if (m_activeBoost != null)
        {
            BoostData boostData = m_activeBoost.GetBoostData();
            
            BoostType boostType = boostData.GetBoostType();
            bool boostWasRecharged = SaveData.Instance.BoostModel.BoostHasRecharged(boostType);

            if (boostWasRecharged == false)
            {
				CurrencyManager currencyManager = CurrencyManager.Instance;
				currencyManager.AwardCurrency(boostData.GetPurchaseCurrency(), boostData.GetCost());
            }

            WingroveRoot.Instance.PostEvent("INGAMEBOOSTSTOP");
            WingroveRoot.Instance.PostEvent("OUTOFMOVESOFF");

            m_activeBoost.Cancel();
            m_activeBoost = null;
        }
    }

    /// <summary>
    /// On round exit any still-active boost is deactivated, refunding it if it was bought;
    /// completed boosts were already cleared by BoostComplete.
    /// </summary>
    private void Start()
    {
        GameFlowCoordinator.Instance.OnRoundExit += () => {
            DebugLog.Log("OnRoundExit: " + this.m_activeBoost);
            DeactivateBoost();
        };
	}

}
