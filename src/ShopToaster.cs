/*
 * Shows a badge with the number of shop packs that are eligible and not yet viewed, and hides it
 * when there are none. The count is recomputed on enable, after waiting for Configuration.Current
 * to exist. It is also recomputed whenever a popup is dismissed and whenever the asset version
 * catalogue reports new data.
 */
using UnityEngine;
using System.Collections;
using ZalviZo;

public class ShopToaster : MonoBehaviour
{
	#region Variables
    [SerializeField]
    GameObject m_toasterHierarchy;
    [SerializeField]
    tk2dTextMesh m_numberText;

    /// <summary>
    /// Tracks whether the hierarchy has been activated, so CustomActivate(true) runs once per
    /// visible stretch. OnEnable resets it so the badge is reactivated after a re-enable.
    /// </summary>
    bool m_toasterEnabled = false;

    #endregion // Variables

	#region Methods

	#region Monobehaviour Callbacks

    void Start()
    {
        ZalviZo.Singleton<ZalviZo.UIPopupManager>.Instance.PopupWasDismissed += Refresh;
        ZalviZo.Singleton<AssetVersionCatalogue>.Instance.OnAnyNewData += RefreshNull;
    }
    
    void OnDestroy()
    {
        if (ZalviZo.Singleton<ZalviZo.UIPopupManager>.Instance != null)
        {
            ZalviZo.Singleton<ZalviZo.UIPopupManager>.Instance.PopupWasDismissed -= Refresh;
        }

        if (ZalviZo.Singleton<AssetVersionCatalogue>.Instance != null)
        {
            ZalviZo.Singleton<AssetVersionCatalogue>.Instance.OnAnyNewData -= RefreshNull;
        }
    }

    void OnEnable()
    {
        m_toasterEnabled = false;
        StartCoroutine(WaitToRefresh());
    }

    /// <summary>
    /// Polls once per frame until configuration is loaded, because Refresh reads the shop item list
    /// from it.
    /// </summary>
    IEnumerator WaitToRefresh()
    {
        while (Configuration.Current == null)
        {
            yield return null;
        }

        Refresh(null);
    }

    void RefreshNull()
    {
        Refresh(null);
    }

    void Refresh(UIPopUp popup)
    {
        int numberOfItemsToShow = 0;
        var allItems = Configuration.Current.ShopItemConfig.ShopItems;

        foreach (ShopItemPack item in allItems)
        {
            if (item.GetIsEligible() && !ZalviZo.Singleton<SaveData>.Instance.ProgressModel.HasItemBeenViewed(item.Id))
            {
                numberOfItemsToShow++;
            }
        }

        // Example: two eligible unviewed packs set the text to 2 and commit the mesh, then
        // activate the hierarchy if it was not already active.
        if (numberOfItemsToShow > 0)
        {
            if (m_numberText != null)
            {
                m_numberText.text = numberOfItemsToShow.ToString();
                m_numberText.Commit();
            }

            if (!m_toasterEnabled)
            {
                m_toasterEnabled = true;
                m_toasterHierarchy.CustomActivate(true);
            }
        }
        else
        {
            m_toasterHierarchy.CustomActivate(false);
            m_toasterEnabled = false;
        }
    }

	#endregion // Monobehaviour Callbacks

	#endregion // Methods
}
