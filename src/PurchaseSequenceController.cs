/*
 * Runs the spend flow for an item priced in soft or hard currency, or hands an IAP offer to
 * IAPOffers. The public BeginPurchaseSequence picks the path. The currency path works out how many
 * beans and gems will be charged, then either completes at once or starts one coroutine that
 * chains top-up popups, buy-gems popups, ad prompts and message popups. Those steps report back
 * only through m_transactionFailedOrCancelled, which each sequence checks after every step before
 * calling HandleSequenceComplete. That method deducts currency through DoPurchase, fires at most
 * one of the two stored callbacks, and resets the in-progress state through
 * CleanUpCurrentPurchaseData.
 */
using ZalviZo;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WingroveAudio;

public class PurchaseSequenceController : Singleton<PurchaseSequenceController>
{
    [SerializeField]
    private GameObject m_cannotAffordSoftCurrencyPopup = null;
    [SerializeField]
    private bool m_showDebug;

    /// <summary>
    /// Set by the popup-watching coroutines when the player cancels, a purchase fails or no
    /// purchase is possible. The sequence coroutines test it after each step to stop early, and
    /// BeginPurchaseSequence resets it for each new currency purchase.
    /// </summary>
    private bool m_transactionFailedOrCancelled;
    /// <summary>
    /// Kept so CleanUpCurrentPurchaseData can stop the running sequence, for example when a new
    /// purchase replaces it.
    /// </summary>
    private IEnumerator m_currentPurchaseCoroutine;

    private Action<CompletedPurchaseData> m_purchaseSuccessfulCallback;
    private Action m_purchaseCancelCallback;

    /// <summary>
    /// The item's currency and price, kept so DoPurchase and the ad path can ask CurrencyManager
    /// again whether the player can now afford it.
    /// </summary>
    private PurchaseCurrency m_originalCurrency;
    private int m_originalCost;
    /// <summary>
    /// Amounts to deduct and to report in CompletedPurchaseData; for a soft-currency item they
    /// split the price between owned beans and gems paid for the missing beans.
    /// </summary>
    private int m_totalChargedInBeans;
    private int m_totalChargedInGems;
    /// <summary>
    /// Shortfalls passed to the popups: beans not covered by the balance, and gems the player must
    /// still buy to pay the gem charge.
    /// </summary>
    private int m_numberOfMissingBeans;
    private int m_numberOfAdditionalGemsNeeded;

	/// <summary>
	/// Set and cleared only on the currency path; while it is true, a new currency purchase cancels
	/// the current one and restarts.
	/// </summary>
	public bool IsPurchaseInProgress { get; private set; }

    /// <summary>
    /// IAP-offer path: hooks the three IAPOffers outcome events and blocks input before asking
    /// IAPOffers to buy the offer. Whichever event fires then unhooks through RemoveHooks and calls
    /// the matching callback. Both charged totals are zeroed, so a success reports nothing spent in
    /// beans or gems.
    /// </summary>
    private void BeginPurchaseSequence(PotionPopOfferType offerToPurchase, Action<CompletedPurchaseData> purchaseSuccessAction, Action purchaseCancelAction)
    {
        if (!IsPurchaseInProgress)
        {
	        if (offerToPurchase != null)
            {
		        m_purchaseSuccessfulCallback = purchaseSuccessAction;
		        m_purchaseCancelCallback = purchaseCancelAction;
		        m_totalChargedInBeans = 0;
		        m_totalChargedInGems = 0;
		        IAPOffers.Instance.OnSuccessfulPurchaseMade += OnSuccessfulPurchaseMade;
                IAPOffers.Instance.OnPurchaseFailure += OnPurchaseFailure;
                IAPOffers.Instance.OnPurchaseCancelled += OnPurchaseCancelled;
		        // Input stays disabled until RemoveHooks runs from one of the outcome handlers.
		        InputLayerInterface.Instance.DisableAllLayers();
		        IAPOffers.Instance.PurchaseItem(offerToPurchase);
	        }
	        else
	        {
		        DebugLog.LogWarning("[BeginPurchaseSequence] IAP - no offer found for " + offerToPurchase);
	        }
        }
    }

    /// <summary>
    /// Undoes the subscriptions and input block from the IAP-offer path; each outcome handler calls
    /// it first, so later IAPOffers events no longer reach this controller.
    /// </summary>
    private void RemoveHooks()
    {
        InputLayerInterface.Instance.EnableAllLayers();
        IAPOffers.Instance.OnSuccessfulPurchaseMade -= OnSuccessfulPurchaseMade;
		IAPOffers.Instance.OnPurchaseFailure -= OnPurchaseFailure;
        IAPOffers.Instance.OnPurchaseCancelled -= OnPurchaseCancelled;
    }

	private void OnSuccessfulPurchaseMade(IAPOfferType offerType, IAPReceiptData receipt)
    {
        RemoveHooks();

        if (m_purchaseSuccessfulCallback != null)
        {
	        CompletedPurchaseData purchaseData = new CompletedPurchaseData();
	        purchaseData.GemsCharged = m_totalChargedInGems;
	        purchaseData.BeansCharged = m_totalChargedInBeans;
	        m_purchaseSuccessfulCallback(purchaseData);
        }
    }

	/// <summary>
	/// Failure and cancellation are handled alike: both end in the cancel callback.
	/// </summary>
	private void OnPurchaseFailure(IAPOfferType offerType, Dictionary<string, object> data)
    {
        RemoveHooks();

        if (m_purchaseCancelCallback != null)
        {
            m_purchaseCancelCallback();
        }
    }

	private void OnPurchaseCancelled(IAPOfferType offerType, Dictionary<string, object> data)
    {
        RemoveHooks();

        if (m_purchaseCancelCallback != null)
        {
	        m_purchaseCancelCallback();
        }
    }

    /// <summary>
    /// Public entry: a non-null offer goes to the IAP path and ignores currency and cost; otherwise
    /// the item is bought with currency.
    /// </summary>
    public void BeginPurchaseSequence(PotionPopOfferType ppot, PurchaseCurrency originalCurrency, int originalCost, Action<CompletedPurchaseData> purchaseSuccessAction, Action purchaseCancelAction)
    {
        if (ppot != null)
        {
            BeginPurchaseSequence(ppot, purchaseSuccessAction, purchaseCancelAction);
        }
        else
        {
            BeginPurchaseSequence(originalCurrency, originalCost, purchaseSuccessAction, purchaseCancelAction);
        }
    }

    /// <summary>
    /// Currency path: computes the charge split, asks CurrencyManager which affordability case
    /// applies, and either completes immediately or starts the popup sequence for that case.
    /// </summary>
    private void BeginPurchaseSequence(PurchaseCurrency originalCurrency, int originalCost, Action<CompletedPurchaseData> purchaseSuccessAction, Action purchaseCancelAction)
    {
		if (m_showDebug)
        {
            DebugLog.Log(string.Format("[PurchaseSequenceController] BeginPurchaseSequence :: PurchaseCurrency == {0}, cost == {1}", originalCurrency, originalCost));
        }

        if (!IsPurchaseInProgress)
        {
            // Marked before any popup work, so a second call during the sequence reaches the retry
            // branch below.
            IsPurchaseInProgress = true;
            m_transactionFailedOrCancelled = false;
            m_purchaseSuccessfulCallback = purchaseSuccessAction;
            m_purchaseCancelCallback = purchaseCancelAction;

            m_originalCurrency = originalCurrency;
            m_originalCost = originalCost;
            
            // Get what the user "could do" if they had an infinite amount of everything
            PlayerCanAffordOrConvertStates playerCanAffordState = CurrencyManager.Instance.GetPlayerCanAffordOrConvertState(m_originalCurrency, m_originalCost);
            
            // Calucate how much it will cost to top up soft currency, if applicable
            if (m_originalCurrency == PurchaseCurrency.SoftCurrency)
            {
                // Beans cover as much of the price as the balance allows, and the rest is
                // converted to gems. Example: a price of 100 beans with 60 owned gives 60 beans
                // charged and 40 missing; if CurrencyManager prices 40 beans at 8 gems and the
                // player holds 5, the player needs 3 more gems.
                m_totalChargedInBeans = Mathf.Min(CurrencyManager.Instance.GetCurrencyOwned(PurchaseCurrency.SoftCurrency), m_originalCost);
                m_numberOfMissingBeans = m_originalCost - m_totalChargedInBeans;
                m_totalChargedInGems = Mathf.Max(CurrencyManager.Instance.GetCostInHardCurrency(PurchaseCurrency.SoftCurrency, m_numberOfMissingBeans), 0);
            }
            else
            {
                m_totalChargedInBeans = 0;
                m_numberOfMissingBeans = 0;
                // A hard-currency price is charged entirely in gems, so there are no missing
                // beans.
                m_totalChargedInGems = originalCost;
            }
            // Clamped at zero, so a player who holds more gems than the charge needs none extra;
            // for example, 20 gems charged with 12 owned needs 8.
            m_numberOfAdditionalGemsNeeded = Mathf.Max(m_totalChargedInGems - CurrencyManager.Instance.GetCurrencyOwned(PurchaseCurrency.HardCurrency), 0);
            
            // Based on how much money player can afford, show sequence UI
            switch (playerCanAffordState)
            {
                case PlayerCanAffordOrConvertStates.AnyCurrencyCanAffordOriginal:
                    // Player can afford without topup, so just buy original purchase
                    if (m_showDebug)
                    {
						DebugLog.Log("[PurchaseSequenceController] Player can afford!");
                    }
                    // No popups here: deduct and fire the success callback straight away.
                    HandleSequenceComplete(true);
                    break;
                case PlayerCanAffordOrConvertStates.SoftCurrencyCanAffordToTopUp:
                    // Player can cover difference in soft by buying gems and converting
                    if (m_showDebug)
                    {
                        DebugLog.Log("[PurchaseSequenceController] Player can afford top up!");
                    }
                    // The coroutine is stored before it starts, so cleanup or a retry can stop it.
                    m_currentPurchaseCoroutine = ShowCanAffordTopUpSequence();
                    StartCoroutine(m_currentPurchaseCoroutine);
                    break;
                case PlayerCanAffordOrConvertStates.SoftCurrencyCannotAffordToTopUp:
                    // Player cannot even afford topup, so show other currency popup
                    if (m_showDebug)
                    {
                        DebugLog.Log("[PurchaseSequenceController] Player cannot afford top up!");
                    }
                    m_currentPurchaseCoroutine = ShowCannotAffordTopUpSequence();
                    StartCoroutine(m_currentPurchaseCoroutine);
                    break;
                case PlayerCanAffordOrConvertStates.HardCurrencyCannotAffordOriginal:
                    // Hard currency purchase, cannot afford
                    if (m_showDebug)
                    {
                        DebugLog.Log("[PurchaseSequenceController] Hard currency purchase, player cannot afford!");
                    }
                    m_currentPurchaseCoroutine = ShowCannotAffordAlreadyHardCurrencySequence();
                    StartCoroutine(m_currentPurchaseCoroutine);
                    break;
            }
        }
        else
        {
            // We're already processing a purchase, so cancel and retry
            DebugLog.LogWarning("Attempted to call BeginPurchaseSequence, but purchase already in progress!");
            if (m_showDebug)
            {
                DebugLog.Log("[PurchaseSequenceController] Cancelling current purchase, then retrying!");
            }

            // Cancel the current purchase
            if (m_purchaseCancelCallback != null)
            {
                m_purchaseCancelCallback();
            }
            // Clears IsPurchaseInProgress and both stored callbacks, so the recursive call below
            // takes the start branch and recurses only once.
            CleanUpCurrentPurchaseData();

            // Then restart
            BeginPurchaseSequence(originalCurrency, originalCost, purchaseSuccessAction, purchaseCancelAction);
        }
    }

    /// <summary>
    /// The top-up can be paid with gems already held: one confirmation popup, then the purchase
    /// completes if the player went ahead.
    /// </summary>
    private IEnumerator ShowCanAffordTopUpSequence()
    {
        // Close the current popup
        UIPopupManager.Instance.DismissCurrentPopup();
        WingroveRoot.Instance.PostEvent("BTNCONFIRM_02");


		// Buy the first popup needed
		yield return StartCoroutine(ShowCannotAffordSoftCurrencyPopup());
        // Passes true only when the popup ended with the player progressing; a cancel leaves the
        // flag set and ends on the cancel callback.
        HandleSequenceComplete(!m_transactionFailedOrCancelled);
    }

    /// <summary>
    /// The player lacks the gems for the top-up: show the top-up popup, then the buy-gems flow,
    /// then the top-up popup again so the player can confirm with the new gems.
    /// </summary>
    private IEnumerator ShowCannotAffordTopUpSequence()
    {
        // Close the current popup
        UIPopupManager.Instance.DismissCurrentPopup();
        WingroveRoot.Instance.PostEvent("BTNCONFIRM_02");

		// As before, buy the first popup needed
		yield return StartCoroutine(ShowCannotAffordSoftCurrencyPopup());

		// Each later step runs only if the step before it did not cancel or fail.
		if (!m_transactionFailedOrCancelled)
        {
			// Then try to go to the buy hard currency popup
			yield return StartCoroutine(TryShowBuyHardCurrencyPopup());
			if (!m_transactionFailedOrCancelled)
            {
				// Then come back and buy the required soft currency
				yield return StartCoroutine(ShowCannotAffordSoftCurrencyPopup());
			}
		}

        HandleSequenceComplete(!m_transactionFailedOrCancelled);
    }

    /// <summary>
    /// Hard-currency item the player cannot afford: offer the buy-gems flow.
    /// </summary>
    private IEnumerator ShowCannotAffordAlreadyHardCurrencySequence()
    {
        WingroveRoot.Instance.PostEvent("BTNCONFIRM_02");

		yield return StartCoroutine(TryShowBuyHardCurrencyPopup());
        // Ends on the cancel path whatever the gem purchase did, so the caller gets the cancel
        // callback and the item is not bought in this sequence.
        HandleSequenceComplete(false);
    }

    /// <summary>
    /// Queues the top-up popup ahead of any others and waits until it becomes the active popup. It
    /// then polls the popup each frame until the player progresses or cancels, and dismisses it
    /// either way.
    /// </summary>
    private IEnumerator ShowCannotAffordSoftCurrencyPopup()
    {
		UIPopupData popupData = new UIPopupData();
		// Runs when the popup starts, so the popup is set up with the shortfall values computed
		// for this purchase.
		popupData.PopupStartCallback = (popup) =>
        {
			popup.GetComponent<CannotAffordSoftCurrencyPopup>().Setup(m_numberOfMissingBeans, m_totalChargedInGems);
		};
		UIPopupManager.Instance.AddPopupToFrontOfQueue(m_cannotAffordSoftCurrencyPopup, popupData);

		Singleton<AmplitudeAnalytics>.Instance.ShowCannotAffordSoftCurrencyPopup();
		// Matches by component type, so while any other popup is active this loop keeps yielding.
		while (UIPopupManager.Instance.ActivePopup == null || UIPopupManager.Instance.ActivePopup.GetComponent<CannotAffordSoftCurrencyPopup>() == null)
        {
			yield return null;
		}
		CannotAffordSoftCurrencyPopup cannotAffordSoftCurrencyPopup = UIPopupManager.Instance.ActivePopup.GetComponent<CannotAffordSoftCurrencyPopup>();
		// Yields before each check, so the popup's flags are first read on the frame after it
		// became active.
		while (true)
        {
			yield return null;
			if (cannotAffordSoftCurrencyPopup.PlayerHasProgressedWithTopUp)
            {
				UIPopupManager.Instance.DismissCurrentPopup();
				break;
			}
			else if (cannotAffordSoftCurrencyPopup.PlayerHasCancelled)
            {
				// Only a cancel sets the flag; progressing leaves it as it was.
				m_transactionFailedOrCancelled = true;
				UIPopupManager.Instance.DismissCurrentPopup();
				break;
			}
		}
	}

    /// <summary>
    /// Dismisses the current popup and asks CurrencyManager to show the buy-gems popup for the gem
    /// shortfall. If the popup is reported unavailable, it waits for a message popup to appear and
    /// then close, and marks the transaction failed.
    /// </summary>
    private IEnumerator TryShowBuyHardCurrencyPopup()
    {
        UIPopupManager.Instance.DismissCurrentPopup();

		bool buyHardCurrencyPopupAvailable = CurrencyManager.Instance.TryShowBuyHardCurrencyPopup((float)m_numberOfAdditionalGemsNeeded, true);
        if (buyHardCurrencyPopupAvailable)
        {
			yield return StartCoroutine(WaitForBuyHardCurrencySequenceToComplete());
		}
        else
        {
            if (m_showDebug)
            {
				DebugLog.Log("[PurchaseSequenceController] IAPs currently unavailable. Waiting for player to acknowledge message!");
            }

			// Two loops: the first waits for the message popup to appear, the second waits for it
			// to close.
			while (UIPopupManager.Instance.ActivePopup == null || UIPopupManager.Instance.ActivePopup.GetComponent<MessagePopup>() == null)
            {
				yield return null;
			}
			while (UIPopupManager.Instance.ActivePopup != null && UIPopupManager.Instance.ActivePopup.GetComponent<MessagePopup>() != null)
            {
				yield return null;
			}
			m_transactionFailedOrCancelled = true;
		}
	}

    /// <summary>
    /// Waits for the buy-gems popup, then polls it each frame. A successful purchase waits for the
    /// received-currency popup and returns with the flag untouched. A failed or cancelled one
    /// follows whatever the popup reports next (an ad offer, a message popup or nothing) and sets
    /// the flag unless the ad reward makes the top-up affordable.
    /// </summary>
    private IEnumerator WaitForBuyHardCurrencySequenceToComplete()
	{
		while (UIPopupManager.Instance.ActivePopup == null || UIPopupManager.Instance.ActivePopup.GetComponent<BuyHardCurrencyPopup>() == null)
        {
			yield return null;
		}
		BuyHardCurrencyPopup buyHardCurrencyPopup = UIPopupManager.Instance.ActivePopup.GetComponent<BuyHardCurrencyPopup>();
		while (true)
        {
			yield return null;
			if (buyHardCurrencyPopup.TransactionSuccessful)
            {
				if (m_showDebug)
                {
					DebugLog.Log("[PurchaseSequenceController] IAP successful!");
				}
				// The received-currency popup is the signal to return after a successful gem
				// purchase.
				while (UIPopupManager.Instance.ActivePopup.GetComponent<ReceivedCurrencyPopup>() == null)
                {
					yield return null;
				}
				break;
			}
			else if (buyHardCurrencyPopup.TransactionFailedOrCancelled)
            {
                if (m_showDebug)
                {
                    DebugLog.Log("[PurchaseSequenceController] IAP failed or cancelled!");
                }

				if (buyHardCurrencyPopup.WillShowAdOnClose)
                {
					if (m_showDebug)
                    {
						DebugLog.Log("[PurchaseSequenceController] Ad will be shown - waiting for player to respond to prompt!");
					}

					while (UIPopupManager.Instance.ActivePopup == null || UIPopupManager.Instance.ActivePopup.GetComponent<WatchAdForGemsPopup>() == null)
                    {
						yield return null;
					}

					WatchAdForGemsPopup watchAdForGemsPopup = UIPopupManager.Instance.ActivePopup.GetComponent<WatchAdForGemsPopup>();
					while (true) 
                    {
						yield return null;

						if (watchAdForGemsPopup.PlayerHasWatchedAd)
                        {
                            if (m_showDebug)
                            {
                                DebugLog.Log("[PurchaseSequenceController] Player watched ad!");   
                            }
							while (UIPopupManager.Instance.ActivePopup.GetComponent<ReceivedCurrencyPopup>() == null)
                            {
								yield return null;
							}

							// Re-checks affordability after the ad reward. Only the
							// top-up-affordable state lets the sequence continue; any other result
							// marks it failed.
							PlayerCanAffordOrConvertStates playerCanAffordNow = CurrencyManager.Instance.GetPlayerCanAffordOrConvertState(m_originalCurrency, m_originalCost);
							if (playerCanAffordNow == PlayerCanAffordOrConvertStates.SoftCurrencyCanAffordToTopUp)
                            {
                                if (m_showDebug)
                                {
                                    DebugLog.Log("[PurchaseSequenceController] Player can afford top up as a result of watching ad!");   
                                }

								break;
							}
							else
                            {
                                if (m_showDebug)
                                {
                                    DebugLog.Log("[Player still cannot afford top up!");
                                }

								m_transactionFailedOrCancelled = true;
								break;
							}
						}
                        else if (watchAdForGemsPopup.PlayerHasCancelled)
                        {
                            if (m_showDebug)
                            {
                                DebugLog.Log("[PurchaseSequenceController] Player declined/cancelled watching ad!");
                            }

							m_transactionFailedOrCancelled = true;
							break;
						}
					}
					// Leaves the outer polling loop once the inner ad loop has decided the
					// outcome.
					break;
				}
                else if (buyHardCurrencyPopup.WillShowCancelledOrFailedMessageOnClose)
                {
					if (m_showDebug)
                    {
						DebugLog.Log("[PurchaseSequenceController] No ad will be shown. Waiting for player to acknowledge message popup!");
					}

					while (UIPopupManager.Instance.ActivePopup == null || UIPopupManager.Instance.ActivePopup.GetComponent<MessagePopup>() == null)
                    {
						yield return null;
					}
					while (UIPopupManager.Instance.ActivePopup != null && UIPopupManager.Instance.ActivePopup.GetComponent<MessagePopup>() != null)
                    {
						yield return null;
					}

					// The message popup only informs the player, so the sequence still ends as
					// failed after it closes.
					m_transactionFailedOrCancelled = true;
					break;
				}
                else
                {
                    if (m_showDebug)
                    {
						DebugLog.Log("[PurchaseSequenceController] No ad or message will be shown, immediately cancelling purchase");
                    }
                    // Nothing follows the popup, so the sequence fails at once.
                    m_transactionFailedOrCancelled = true;
                    break;
                }
            }
		}
	}

    /// <summary>
    /// Single finishing point for the currency path. On true, DoPurchase deducts the charges and
    /// the success callback receives the charged amounts; on false, the cancel callback runs.
    /// Cleanup follows in both cases.
    /// </summary>
    private void HandleSequenceComplete(bool completePurchase)
    {
        if (m_showDebug)
        {
            DebugLog.Log("[PurchaseSequenceController] HandleSequenceComplete :: completePurchase == " + completePurchase);
        }

        if (completePurchase)
        {
            // Actually DO the purchase
            DoPurchase();

            // Then complete
            if (m_showDebug)
            {
                DebugLog.Log("[PurchaseSequenceController] Calling purchase success callback");   
            }
            // If DoPurchase found the player could no longer pay, it has already fired the cancel
            // callback and cleared both callbacks, so this null check skips the success callback.
            if (m_purchaseSuccessfulCallback != null)
            {
                CompletedPurchaseData purchaseData = new CompletedPurchaseData();
                purchaseData.GemsCharged = m_totalChargedInGems;
                purchaseData.BeansCharged = m_totalChargedInBeans;
                m_purchaseSuccessfulCallback(purchaseData);
            }
        }
        else
        {
            // Just complete
            if (m_showDebug)
            {
                DebugLog.Log("[PurchaseSequenceController] Calling purchase cancel callback");
            }
            if (m_purchaseCancelCallback != null)
            {
                m_purchaseCancelCallback();
            }
        }

        CleanUpCurrentPurchaseData();
    }

    /// <summary>
    /// Stops any running sequence coroutine, drops both callbacks and clears the in-progress flag,
    /// so the next BeginPurchaseSequence starts fresh.
    /// </summary>
    private void CleanUpCurrentPurchaseData()
    {
        if (m_currentPurchaseCoroutine != null)
        {
            StopCoroutine(m_currentPurchaseCoroutine);
        }
        m_currentPurchaseCoroutine = null;
        m_purchaseSuccessfulCallback = null;
        m_purchaseCancelCallback = null;
        IsPurchaseInProgress = false;
    }

    /// <summary>
    /// Asks CurrencyManager for the affordability state again, because balances may have changed
    /// during the popups. In the two payable cases it deducts the stored bean and gem charges, for
    /// example 60 beans and 8 gems in the case traced in BeginPurchaseSequence. In the other cases
    /// it cancels and cleans up instead.
    /// </summary>
    private void DoPurchase()
    {
        PlayerCanAffordOrConvertStates playerCanAffordState = CurrencyManager.Instance.GetPlayerCanAffordOrConvertState(m_originalCurrency, m_originalCost);
        switch (playerCanAffordState)
        {
            case PlayerCanAffordOrConvertStates.AnyCurrencyCanAffordOriginal:
            case PlayerCanAffordOrConvertStates.SoftCurrencyCanAffordToTopUp:
                if (m_showDebug)
                {
                    DebugLog.Log(string.Format("[PurchaseSequenceController] DoPurchase :: HardCurrency == {0}, SoftCurrency == {1}", m_totalChargedInGems, m_totalChargedInBeans));
                }
                // Beans and gems are deducted in separate calls; a hard-currency item has 0 beans
                // charged.
                CurrencyManager.Instance.DoLocalPurchase(PurchaseCurrency.SoftCurrency, m_totalChargedInBeans, null);
                CurrencyManager.Instance.DoLocalPurchase(PurchaseCurrency.HardCurrency, m_totalChargedInGems, null);
                break;

            case PlayerCanAffordOrConvertStates.SoftCurrencyCannotAffordToTopUp:
            case PlayerCanAffordOrConvertStates.HardCurrencyCannotAffordOriginal:
                if (m_showDebug)
                {
				    DebugLog.Log("[PurchaseSequenceController] Attempted DoPurchase() but player cannot afford!");
                }
				if (m_purchaseCancelCallback != null)
                {
					m_purchaseCancelCallback();
                }
				CleanUpCurrentPurchaseData();
                break;
        }
    }
}
