/*
 * Price and reward label that writes a formatted amount into a text mesh and shows the sprite for
 * the given currency; for a cost, it can also tint the text by whether the player can afford it.
 * Each Show call builds a one-entry SmartCounter holding the amount and sets a ready flag, which
 * ReadyToFetch and GetSmartCounters expose to the SmartCounterFetch base.
 */
using UnityEngine;
using static BoardEffects;

public class CostLabelDisplayController : SmartCounterFetch {

    // ----------------------------------------------------------------------
    // PUBLIC INTERFACE
    // ----------------------------------------------------------------------
    public void ShowCost(int price, PurchaseCurrency currencyType)
    {
        // The non-nullable currency converts implicitly, and passing false means the text always
        // gets m_defaultColor.
        ShowCost(price, currencyType, false);
    }

    public void ManualSetText(string text)
    {
        m_textMesh.text = text;
    }
    
    public void ShowReward(int amount, PurchaseCurrency? currencyType, bool showPlusSign)
    {
        // A null currency hides both currency sprites; otherwise only the matching one is shown.
        if(m_softCurrencySpriteObject != null) m_softCurrencySpriteObject.SetActive(currencyType.HasValue?currencyType.Value == PurchaseCurrency.SoftCurrency:false);
        if(m_hardCurrencySpriteObject != null) m_hardCurrencySpriteObject.SetActive(currencyType.HasValue?currencyType.Value == PurchaseCurrency.HardCurrency:false);
        
        string ammountText = showPlusSign ? "+ " : string.Empty;
        // The n0 format adds group separators and no decimals, so 12345 with the plus sign becomes
        // "+ 12,345" in a culture that groups with commas.
        ammountText += string.Format("{0:n0}",amount);
        
        // ShowReward leaves the text colour as it was last set.
        m_textMesh.text = ammountText;
        
        m_smartCounter = new SmartCounter();
        m_smartCounter.Set(amount, 0, true, null, EffectColor.Green);

        m_isSetUp = true;
    }
    
    public void ShowCost(int price, PurchaseCurrency? currencyType, bool useColoursToIndicateIfPlayerCanAfford)
    {
        Color wantedColor = m_defaultColor; //Default colour

        // Colouring applies only when asked and a currency is known: white if affordable,
        // m_cannotAffordColour if not; otherwise the default colour stays.
        if(useColoursToIndicateIfPlayerCanAfford && currencyType != null)
        {
            if(ZalviZo.Singleton<CurrencyManager>.Instance.GetCanPlayerAfford(currencyType.Value, price))
            {
                wantedColor = Color.white;
            }else{
                wantedColor = m_cannotAffordColour;
            }
        }

        if(m_softCurrencySpriteObject != null) m_softCurrencySpriteObject.SetActive(currencyType.HasValue?currencyType.Value == PurchaseCurrency.SoftCurrency:false);
        if(m_hardCurrencySpriteObject != null) m_hardCurrencySpriteObject.SetActive(currencyType.HasValue?currencyType.Value == PurchaseCurrency.HardCurrency:false);
        
        m_textMesh.text = string.Format("{0:n0}",price);
        
        m_textMesh.color = wantedColor;
        
        m_smartCounter = new SmartCounter();
        m_smartCounter.Set(price, 0, true, null, BoardEffects.EffectColor.Green);

        m_isSetUp = true;
    }
    public override bool ReadyToFetch() {
        return m_isSetUp;
    }

    public override SmartCounter[] GetSmartCounters() {
        return new SmartCounter[] {m_smartCounter};
    }



    private void Awake()
    {
        // Show calls can run before Awake, so the sprites are hidden only if nothing has set the
        // label up yet, leaving an earlier choice intact.
        if(!m_isSetUp)
        {
            if(m_softCurrencySpriteObject != null) m_softCurrencySpriteObject.SetActive(false);
            if(m_hardCurrencySpriteObject != null) m_hardCurrencySpriteObject.SetActive(false);
        }
    }

    // ----------------------------------------------------------------------
    // PRIVATE 
    // ----------------------------------------------------------------------
    [SerializeField] private Color m_cannotAffordColour = Color.red;
    [SerializeField] private Color m_defaultColor = Color.white;
    
    [SerializeField] private GameObject m_softCurrencySpriteObject;
    [SerializeField] private GameObject m_hardCurrencySpriteObject;
    
    [SerializeField] private tk2dTextMesh m_textMesh;
    private SmartCounter m_smartCounter;
    private bool m_isSetUp;
}
