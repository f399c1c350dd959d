/*
 * Runs a button for one in-game boost. On enable it shows the boost's cost, clears the highlight,
 * shows the unlocked display and, through the input layer, enables the button's collider if the
 * boost is unlocked or disables it if not. On disable it reverses that collider change. Each frame
 * it copies the controller's selection state into the highlight, picks the free or priced view
 * from the saved recharge state, and fills the progress bar with the fraction of cooldown still
 * left. A click selects the boost only when the controller allows buttons.
 */
using UnityEngine;
using ZalviZo;
using LDResources.Save;

public class UseInGameBoostButton : MonoBehaviour
{
    [SerializeField]
    private tk2dUIItem m_uiItem;
    [SerializeField]
    private GameObject m_priceHierarchy;
    [SerializeField]
    private GameObject m_freeHierarchy;
    [SerializeField]
    private CostLabelDisplayController m_costLabel;
    [SerializeField]
    private InGameBoost m_boost;
    [SerializeField]
    private GameObject m_unlockedDisplay;
    [SerializeField]
    private BoostType m_boostType;
    [SerializeField]
    private tk2dUIProgressBar m_progressBar;
    [SerializeField]
    private GameObject m_highlight;

    private bool m_highlightState;

	// Use this for initialization
	private void Start () 
    {
        // Subscribing in Start rather than OnEnable adds the click handler once, however often the
        // object is re-enabled.
        m_uiItem.OnClick += HandleClick;
	}
	
    /// <summary>
    /// Do this here because we want to inject after Start.
    /// </summary>
    private void OnEnable()
    {
        bool unlocked = IsUnlocked();

        // inject Cost Data
        if (m_costLabel != null)
        {
            BoostData data = m_boost.GetBoostData();
            m_costLabel.ShowCost(data.GetCost(), data.GetPurchaseCurrency());
        }
        else
        {
            DebugLog.LogWarning("[UseInGameBoostButton] Need to Assign m_costLabel", this);
        }

        m_highlightState = false;
        if (m_highlight != null)
        {
            m_highlight.SetActive(false);
        }

        m_unlockedDisplay.SetActive(unlocked);

        // Locked boosts get their collider disabled so the button cannot be pressed.
        if (unlocked)
        {
            Singleton<InputLayerInterface>.Instance.EnableCollider(m_uiItem.GetComponent<Collider>(), false);
        }
        else
        {
            Singleton<InputLayerInterface>.Instance.DisableCollider(m_uiItem.GetComponent<Collider>(), false);
        }
    }

    private void OnDisable()
    {
        bool unlocked = IsUnlocked();

        m_highlightState = false;
        if (m_highlight != null)
        {
            m_highlight.SetActive(false);
        }

        m_unlockedDisplay.SetActive(unlocked);

        // The collider change is skipped when no input layer instance exists. Unlock state is read
        // again here rather than taken from OnEnable.
        if (Singleton<InputLayerInterface>.Instance != null)
        {
            if (unlocked)
            {
                Singleton<InputLayerInterface>.Instance.DisableCollider(m_uiItem.GetComponent<Collider>(), false);
            }
            else
            {
                Singleton<InputLayerInterface>.Instance.EnableCollider(m_uiItem.GetComponent<Collider>(), false);
            }
        }
    }

    // Update is called once per frame
    private void Update ()
    {
        bool boosterRecharged = Singleton<SaveData>.Instance.BoostModel.BoostHasRecharged(m_boostType);

        if (m_highlight != null )
        {
            // The cached state means CustomActivate is called only when the selection changes.
            if (Singleton<InGameBoostController>.Instance.IsCurrentBoostSelected(m_boost) != m_highlightState)
            {
                m_highlightState = Singleton<InGameBoostController>.Instance.IsCurrentBoostSelected(m_boost);
                m_highlight.CustomActivate(m_highlightState);
            }
        }
        
        if (m_freeHierarchy != null)
        {
            // The free view shows when the boost has recharged and the priced view when it has
            // not. While the boost is selected, neither shows.
            m_freeHierarchy.SetActive(boosterRecharged && m_highlightState == false);
        }
        else
        {
            DebugLog.LogWarning("[UseInGameBoostButton] Need to hook up m_freeHierarchy", this);
        }

        if (m_priceHierarchy != null)
        {
            m_priceHierarchy.SetActive(boosterRecharged == false && m_highlightState == false);
        }
        else
        {
            DebugLog.LogWarning("[UseInGameBoostButton] Need to hook up m_priceHierarchy", this);
        }

        if (m_progressBar != null)
        {
            float percent = 0f;
            System.DateTime? boostStartTime = Singleton<SaveData>.Instance.BoostModel.GetRegenStartTimeForBoost(m_boostType);
            // With no regen start time, no cooldown is running and the bar stays empty.
            if (boostStartTime != null)
            {
                // How long until this thing is ready?
                System.DateTime boostReady = ((System.DateTime)boostStartTime).AddHours(Singleton<SaveData>.Instance.BoostModel.GetHoursToCoolDown(m_boostType));

                System.TimeSpan timeLeft = boostReady - System.DateTime.UtcNow;

                // For example, a two-hour cooldown started 30 minutes ago leaves 5400 of 7200
                // seconds, which gives 0.75. After the ready time a negative result is clamped to
                // 0.
                percent = Mathf.Clamp01((float)timeLeft.TotalSeconds / (Singleton<SaveData>.Instance.BoostModel.GetHoursToCoolDown(m_boostType) * 60 * 60));
            }

            m_progressBar.Value = percent;
        }
    }

    private bool IsUnlocked()
    {
        bool result = false;

        // The unlock-all setting overrides level gating. With the setting off and no
        // configuration, the boost stays locked.
        if (Singleton<SaveData>.Instance != null && Singleton<SaveData>.Instance.SettingsModel.UnlockAllBoostsAndCombos)
        {
            result = true;
        }
        else if (Configuration.Current != null)
        {
            int unlockLevel = Configuration.Current.BoostConfig.GetDataForBoostType(m_boostType).UnlockLevel;
            // For example, with unlock level 5, current level 4 gives 5 >= 5, so the boost is
            // unlocked. Current level 3 keeps it locked.
            result = Singleton<SaveData>.Instance.StatusModel.CurrentLevel + 1 >= unlockLevel;
        }

        return result;
    }

    private void HandleClick()
    {
        // Clicks are ignored while the controller says the buttons should be disabled.
        if( Singleton<InGameBoostController>.Instance.GetShouldButtonsBeEnabled() )
        {
            Singleton<InGameBoostController>.Instance.SetInGameBoostSelected(m_boost);
        }
    }
}
