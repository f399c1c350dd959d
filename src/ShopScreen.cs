/*
 * Builds the shop's scrolling grid of item tiles from the configured shop items, and handles
 * closing the shop and scrolling to an item. Refresh runs on Start and on every later enable. It
 * clears the grid and spawns one tile for each item that can be bought with in-game currency or as
 * an in-app purchase, skipping ineligible items that are flagged to hide. m_displayItems mirrors
 * the spawned tiles so a tile can be found by pack id. Update turns scrolling off while the menu
 * tutorial runs.
 */
using UnityEngine;
using System.Collections.Generic;
using ZalviZo;

public class ShopScreen : Singleton<ShopScreen>
{
	[SerializeField]
	private GameObject m_shopItemPackDisplayPrefab;

	[SerializeField]
	private LayoutGrid m_shopItemsLayoutGrid;

	[SerializeField]
	private tk2dUIItem m_dismissUiItem;

	[SerializeField]
	private GameObject m_shelfPrefab;

	[SerializeField]
	private tk2dCamera m_screenCamera;

	[SerializeField]
	private tk2dUIScrollableArea m_scrollArea;

	[SerializeField]
	private GameObject m_greyOutHierarchy;

	private List<ShopItemIconDisplay> m_displayItems = new List<ShopItemIconDisplay>();

	/// <summary>
	/// Set after the first Refresh in Start, so OnEnable only refreshes on later enables and the
	/// first enable does not refresh twice.
	/// </summary>
	private bool m_initialised;

	private void Start()
	{
		Refresh();
		m_dismissUiItem.OnClick += CloseShop;
		m_initialised = true;
	}

    private void OnEnable()
    {
        if (m_initialised)
        {
            // Resets the scroll position to the top each time the shop is shown again.
            m_scrollArea.Value = 0;
            Refresh();
        }
    }

    private void Update()
    {
        m_scrollArea.enabled = !MenuTutorialRunner.Instance.GetIsTutorialRunning();
    }

	private void Refresh()
	{
		m_displayItems.Clear();
		m_shopItemsLayoutGrid.ClearChildrenImmediate();

		int itemCount = 0;

		var itemPacks = new List<ShopItemPack>();
		itemPacks.AddRange(Configuration.Current.ShopItemConfig.ShopItems);

		foreach (var itemPack in itemPacks)
		{
			// evaluate items to determine if they should be shown
			if (itemPack.GetIsValidInGameCurrencyPurchase() || itemPack.GetIsValidIAP())
			{
                // Ineligible packs are still shown unless they are flagged to be hidden.
                if (!itemPack.GetIsEligible() && itemPack.HidePackIfNotEligible)
                    continue;

                var itemDisplay = SpawningHelpers.InstantiateUnderWithIdentityTransforms(
					 m_shopItemPackDisplayPrefab, m_shopItemsLayoutGrid.transform);
				
				var iconDisplay = itemDisplay.GetComponent<ShopItemIconDisplay>();
				iconDisplay.Initialise(itemPack, m_scrollArea);
				m_displayItems.Add(iconDisplay);

				itemCount++;
                
                if(itemPack.GetIsEligible())
                {
                    // Only packs that are shown and eligible are recorded in the progress save
                    // data.
                    SaveData.Instance.ProgressModel.SetShopItemStatus(itemPack.Id, true, true);
                }
			}
		}

		m_shopItemsLayoutGrid.RepositionChildren();
	}

    public void ScrollToItem(ShopItemPack pack)
    {
        ScrollToItem (pack.Id);
    }

    public void ScrollToItemIndex(int index) 
    {
        // The index counts the grid's child transforms, which are the spawned tiles in layout
        // order.
        Transform t = m_shopItemsLayoutGrid.transform.GetChild(index);
        if (t != null)
        {
            ScrollToItemTransform(t);
        }
    }

    public void ScrollToItem (string packId) 
    {
        ShopItemIconDisplay siid = m_displayItems.Find (
             (ShopItemIconDisplay) => ShopItemIconDisplay.ItemPackData.Id == packId);

        if (siid != null) {
            Transform t = siid.gameObject.GetComponent<Transform> ();

            ScrollToItemTransform(t);
        }
    }
    
    private void ScrollToItemTransform(Transform itemTransform)
    {
        Vector3 position = itemTransform.position;
        Vector3 containerPosition = m_scrollArea.contentContainer.GetComponent<Transform>().position;
        // This is the container y that brings the item up to the container's own position. For
        // example, a container at 0 and an item at -300 give 300.
        float topConstraint = containerPosition.y - position.y;
        // This is the furthest the container can move before scrolling past the end of the
        // content. For example, content of 1000 and a visible area of 600, with the container at
        // 0, give 400, so the Min turns a target of 700 into 400.
        float bottomConstraint = containerPosition.y + (m_scrollArea.ContentLength - m_scrollArea.VisibleAreaLength);
        Vector3 newContainerPosition = containerPosition;
        newContainerPosition.y = Mathf.Min(topConstraint, bottomConstraint);
        m_scrollArea.contentContainer.GetComponent<Transform>().position = newContainerPosition;
    }

	private void CloseShop()
	{
		// Popup rules for closing the shop are tried first, then the event is broadcast, and then
		// the screen manager returns to the screen shown before the shop.
		PopupRuleDisplayController.Instance.TryShowPopup(GameEventType.OnCloseShop);
        GameEvents.Instance.SendEvent(GameEventType.OnCloseShop);
        UIScreenManager.Instance.ShowScreen(UIScreenManager.Instance.PreviousScreen);
	}

	private void OnDestroy()
	{
		m_dismissUiItem.OnClick -= CloseShop;
	}

	public void ShowGreyOut()
	{
		if (m_greyOutHierarchy != null)
			m_greyOutHierarchy.SetActive(true);
	}

	public void HideGreyOut()
	{
		if (m_greyOutHierarchy != null)
			m_greyOutHierarchy.SetActive(false);
	}
}
