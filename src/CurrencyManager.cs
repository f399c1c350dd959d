using UnityEngine;
using System.Collections;

/// Singleton class of CurrencyManager for handling the soft and hard currency amounts held in the save data.
public class CurrencyManager : ZalviZo.Singleton<CurrencyManager>
{
    // Exposed Inspector parameters
    [SerializeField] private GameObject m_hardCurrencyPopup = null;
    [SerializeField] private GameObject m_softCurrencyPopup = null;
    
    // Internal members
    private SmartCounter m_softSmartCounter = new SmartCounter();
    private SmartCounter m_hardSmartCounter = new SmartCounter();

    // MonoBehaviour's methods --------------------------------

    /// Initialise the currency once the save data is initialised.
    private IEnumerator Start()
    {
        // Counters read StatusModel, so they cannot be set until the save data has finished
        // loading.
        while (ZalviZo.Singleton<SaveData>.Instance.Initialised == false)
        {
            yield return null;
        }

        SetUp();

        // Subscribed only after the first SetUp, so a remote overwrite before initialisation is
        // covered by that SetUp call.
        ZalviZo.Singleton<SaveData>.Instance.OnLocalSaveDataOverwrittenWithRemoteData += SetUp;
        ZalviZo.Singleton<SaveData>.Instance.OnSaveDataReset += HandleSaveDataReset;
    }

    private void HandleSaveDataReset()
    {
        // Passes a delta of 0 with the immediate flag so the counter jumps to the reset values
        // without animating a change.
        m_hardSmartCounter.Set(ZalviZo.Singleton<SaveData>.Instance.StatusModel.HardCurrency, 0, true, null, BoardEffects.EffectColor.None);
        m_softSmartCounter.Set(ZalviZo.Singleton<SaveData>.Instance.StatusModel.SoftCurrency, 0, true, null, BoardEffects.EffectColor.None);
    }

    /// Set currency values from the save data.
    private void SetUp()
    {
        m_hardSmartCounter.Set(ZalviZo.Singleton<SaveData>.Instance.StatusModel.HardCurrency, 0, true, null, BoardEffects.EffectColor.None);
        m_softSmartCounter.Set(ZalviZo.Singleton<SaveData>.Instance.StatusModel.SoftCurrency, 0, true, null, BoardEffects.EffectColor.None);
    }

    // Public methods -----------------------------------------

    /// Gets the SmartCounter for Soft Currency.
    public SmartCounter GetSoftCurrencySmartCounter()
    {
        return m_softSmartCounter;
    }

    /// Gets the SmartCounter for Hard Currency.
    public SmartCounter GetHardCurrencySmartCounter()
    {
        return m_hardSmartCounter;
    }

    /// Returns the current amount of the specified currency owned by the player.
    public int GetCurrencyOwned(PurchaseCurrency currency)
    {
        if (currency == PurchaseCurrency.HardCurrency)
        {
            return ZalviZo.Singleton<SaveData>.Instance.StatusModel.HardCurrency;
        }
        else if (currency == PurchaseCurrency.SoftCurrency)
        {
            return ZalviZo.Singleton<SaveData>.Instance.StatusModel.SoftCurrency;
        }

        return 0;
    }

    /// Converts the source currency into the other based on the rules set in configuration.
    public int ConvertCurrency(int amount, PurchaseCurrency fromCurrency)
    {
        if (ZalviZo.Singleton<Configuration>.Instance.Initialised)
        {
            if (fromCurrency == PurchaseCurrency.HardCurrency)
            {
                // A rate of 10 turns 3 hard into 30 soft; CeilToInt rounds any fraction up, so the
                // result is never below the exact product.
                return Mathf.CeilToInt((float)amount * Configuration.Current.CurrencyConversionRateHardToSoft);
            }
            else
            {
                // Rounding up means a partial hard unit counts as a whole one, e.g. 25 soft at
                // rate 10 costs 3 hard, not 2.5.
                return Mathf.CeilToInt((float)amount / Configuration.Current.CurrencyConversionRateHardToSoft);
            }
        }
        else
        {
            // Callers then receive 0, which GetCanPlayerAfford treats as affordable, so a
            // conversion before configuration loads reads as free.
            DebugLog.LogError("[CurrencyManager] Could not ConvertCurrency - Configuration not Initialised");
        }

        return 0;
    }

    /// Converts the amount to hard currency if the source currency is different.
    public int GetCostInHardCurrency(PurchaseCurrency currency, int amount)
    {
        if (currency == PurchaseCurrency.HardCurrency)
        {
            return amount;
        }
        else
        {
            // Any currency other than hard goes through ConvertCurrency, which treats it as soft.
            return ConvertCurrency(amount, currency);
        }
    }

    /// Returns true if player can afford the action.
    public bool GetCanPlayerAfford(PurchaseCurrency currency, int amount)
    {
        bool playerCanAfford = false;
        // With free purchases on, every amount is affordable, including amounts above the balance.
        if (ZalviZo.Singleton<SaveData>.Instance.SettingsModel.PurchasesAreFree == true)
        {
            playerCanAfford = true;
        }
        else if (currency == PurchaseCurrency.HardCurrency)
        {
            playerCanAfford = amount <= ZalviZo.Singleton<SaveData>.Instance.StatusModel.HardCurrency;
        }
        else if (currency == PurchaseCurrency.SoftCurrency)
        {
            playerCanAfford = amount <= ZalviZo.Singleton<SaveData>.Instance.StatusModel.SoftCurrency;
        }
        return playerCanAfford;
    }
    
    /// <summary>
    /// Classifies a purchase as directly affordable, a soft shortfall that hard currency can cover
    /// or not, or an unaffordable hard cost.
    /// </summary>
    public PlayerCanAffordOrConvertStates GetPlayerCanAffordOrConvertState(PurchaseCurrency currency, int amount)
    {
        PlayerCanAffordOrConvertStates state;
        if (GetCanPlayerAfford(currency, amount))
        {
            state = PlayerCanAffordOrConvertStates.AnyCurrencyCanAffordOriginal;
        }
        else if (currency == PurchaseCurrency.SoftCurrency)
        {
            // Always positive here, since the affordability check above failed; e.g. 150 needed
            // with 100 held leaves 50 to top up.
            int remainingNeeded = amount - ZalviZo.Singleton<SaveData>.Instance.StatusModel.SoftCurrency;
            // The shortfall is priced in hard currency rounded up, so topping up may cost slightly
            // more than the exact rate.
            int remainingCostInHardCurrency = ZalviZo.Singleton<CurrencyManager>.Instance.GetCostInHardCurrency(PurchaseCurrency.SoftCurrency, remainingNeeded);
            
            if (GetCanPlayerAfford(PurchaseCurrency.HardCurrency, remainingCostInHardCurrency))
            {
                state = PlayerCanAffordOrConvertStates.SoftCurrencyCanAffordToTopUp;
            }
            else
            {
                state = PlayerCanAffordOrConvertStates.SoftCurrencyCannotAffordToTopUp;
            }
        }
        else
        {
            // Hard currency has no fallback conversion, so any shortfall ends here.
            state = PlayerCanAffordOrConvertStates.HardCurrencyCannotAffordOriginal;
        }
        
        return state;
    }

    /// Prompts the buy Hard Currency popup.
    public bool TryShowBuyHardCurrencyPopup()
    {
        return TryShowBuyHardCurrencyPopup(0.0f, false);
    }

    /// Prompts the buy Hard Currency popup, also setting custom data for the popup based on the passed parameters.
    public bool TryShowBuyHardCurrencyPopup(float amountNeeded, bool showNeedMoreGemsMessage)
    {
        bool didShowPopup = false;
        // The buy popup is only queued when offers exist; otherwise a generic unavailable message
        // is shown and false is returned.
        if (ZalviZo.Singleton<ZalviZo.IAPOffers>.Instance.HasItems)
        {
            ZalviZo.UIPopupData popupData = new ZalviZo.UIPopupData();
            popupData.PopupStartCallback = (ZalviZo.UIPopUp popup) =>
            {
                // The callback runs when the popup starts, so the captured amount and flag are
                // applied at display time rather than at queue time.
                popup.GetComponent<BuyHardCurrencyPopup>().Setup(amountNeeded, showNeedMoreGemsMessage);
            };
            
            ZalviZo.Singleton<ZalviZo.UIPopupManager>.Instance.AddPopupToFrontOfQueue(m_hardCurrencyPopup, popupData);

            didShowPopup = true;
        }
        else
        {
            // Show generic popup
            string titleCopy = ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate("iap_unavailable_popup_title");
            string messageCopy = ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate("iap_unavailable_popup_body");
            string buttonCopyDefault = ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate("iap_unavailable_popup_accept_button");

            ZalviZo.Singleton<CommonUtils>.Instance.ShowGenericPopupNext(titleCopy, messageCopy, buttonCopyDefault, null);
            
            didShowPopup = false;
        }
        
        return didShowPopup;
    }

    /// Makes a local purchase. A return value is true if player has enough currency to make the purchase, and currency is deducted from save data correctly. False otherwise.
    public bool DoLocalPurchase(PurchaseCurrency currency, int amount, Transform source = null)
    {
        // Negative amounts are clamped to 0 so a purchase can never add currency.
        amount = Mathf.Max(0, amount);

        if (GetCanPlayerAfford(currency, amount) == true)
        {
            // Checked after affordability so free mode succeeds without touching the save data or
            // counters.
            if (ZalviZo.Singleton<SaveData>.Instance.SettingsModel.PurchasesAreFree == true)
            {
                return true;
            }

            if (currency == PurchaseCurrency.HardCurrency)
            {
                // Clamped at 0 as well, so the balance never goes negative even if it changed
                // since the check.
                ZalviZo.Singleton<SaveData>.Instance.StatusModel.HardCurrency = Mathf.Max(ZalviZo.Singleton<SaveData>.Instance.StatusModel.HardCurrency - amount, 0);
                // The counter gets the new total plus the negative delta so it can animate the
                // spend from source.
                m_hardSmartCounter.Set(ZalviZo.Singleton<SaveData>.Instance.StatusModel.HardCurrency, -amount, false, source, BoardEffects.EffectColor.None);
            }
            else if (currency == PurchaseCurrency.SoftCurrency)
            {
                ZalviZo.Singleton<SaveData>.Instance.StatusModel.SoftCurrency = Mathf.Max(ZalviZo.Singleton<SaveData>.Instance.StatusModel.SoftCurrency - amount, 0);
                m_softSmartCounter.Set(ZalviZo.Singleton<SaveData>.Instance.StatusModel.SoftCurrency, -amount, false, source, BoardEffects.EffectColor.None);
            }

            return true;
        }

        return false;
    }

    /// Adds the specified amount of the currency type to the save data.
    public void AwardCurrency(PurchaseCurrency currency, int amount, Transform source)
    {
        // Negative awards are clamped to 0, so this method never removes currency.
        amount = Mathf.Max(0, amount);

        if (currency == PurchaseCurrency.HardCurrency)
        {
            ZalviZo.Singleton<SaveData>.Instance.StatusModel.HardCurrency += amount;

            // The gem sound plays only for hard currency awards.
            WingroveAudio.WingroveRoot.Instance.PostEvent("GETGEMS");

            m_hardSmartCounter.Set(ZalviZo.Singleton<SaveData>.Instance.StatusModel.HardCurrency, amount, false, source, BoardEffects.EffectColor.None);
        }
        else if (currency == PurchaseCurrency.SoftCurrency)
        {
            ZalviZo.Singleton<SaveData>.Instance.StatusModel.SoftCurrency += amount;

            m_softSmartCounter.Set(ZalviZo.Singleton<SaveData>.Instance.StatusModel.SoftCurrency, amount, false, source, BoardEffects.EffectColor.None);
        }
    }

    /// Adds the specified amount of the currency type to the save data.
    public void AwardCurrency(PurchaseCurrency currency, int amount)
    {
        AwardCurrency(currency, amount, null);
    }

    /// Awards the configured currency based on how many gems _or_ coins have been collected during the level when the game is over.
    public void AwardCurrencyEarnedOnLevelEnd(bool won, Transform particleEffectSource)
    {
        if (won == true)
        {
            AwardCurrency(Configuration.Current.MiscData.CurrencyTypeEarntOnDestroyPiece,
                          ZalviZo.Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetCurrencyEarnedByDestroyingPieces(),
                          particleEffectSource);
        }
        else
        {
            // On a loss the earned amount is scaled by the configured multiplier and rounded up,
            // e.g. 7 earned at 0.5 gives 4.
            int amount = Mathf.CeilToInt((float)ZalviZo.Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetCurrencyEarnedByDestroyingPieces() * Configuration.Current.MiscData.CurrencyMultiplierForLoseLevel);
            // Zero awards are skipped so no counter effect or sound fires; the win branch has no
            // such check.
            if (amount > 0)
            {
                AwardCurrency(Configuration.Current.MiscData.CurrencyTypeEarntOnDestroyPiece, amount, particleEffectSource);
            }
        }
    }
}
