using System;
using UnityEngine;
using ZalviZo;

namespace Player
{
    /// <summary>The shop screen of the Bootstrap scene and the purchase popups.</summary>
    public static class ShopBuilder
    {
        /// <summary>
        /// Wires the purchase popups into the managers, then builds the shop screen. Fields are set
        /// by name through Set, so each string must keep matching the target component's field
        /// name. GetComponentInChildren(true) also finds inactive managers.
        /// </summary>
        public static void Build(Transform screens, Transform managers)
        {
            // One popup object goes to both the currency manager and the purchase sequence, so
            // both show the same instance.
            GameObject cannotAffordSoftCurrency = Popups.CannotAffordSoftCurrency();
            managers.GetComponentInChildren<CurrencyManager>(true).Set("m_hardCurrencyPopup", Popups.BuyHardCurrency())
                .Set("m_softCurrencyPopup", cannotAffordSoftCurrency);
            managers.GetComponentInChildren<PurchaseSequenceController>(true).Set("m_cannotAffordSoftCurrencyPopup", cannotAffordSoftCurrency);

            // The store back-end sits under IAPOffers, which picks the one that supports the platform.
            SceneKit.Add(managers.GetComponentInChildren<IAPOffers>(true).transform, "GooglePlay", typeof(IAPOfferProvider_GooglePlay));
            SceneKit.Add<HandleInAppPurchasePopup>(managers, "HandleInAppPurchasePopup").Set("m_receivedMonehPopup", Popups.ReceivedCurrency());

            BuildShopScreen(screens);
        }

        /// <summary>The shop: the player's balances, the list of packs (filled by the screen) and a way back.</summary>
        private static void BuildShopScreen(Transform screens)
        {
            GameObject screen = SceneKit.Add(screens, "ShopScreen", typeof(UIScreen), typeof(ShopScreen));
            Counter(screen.transform, "Beans", typeof(SmartCounterFetchCurrentSilver), "{0} beans");
            Counter(screen.transform, "Gems", typeof(SmartCounterFetchCurrentGold), "{0} gems");
            tk2dUIItem back = Popups.Button(screen.transform, "BackButton", "Back");

            tk2dUIScrollableArea scrollArea = SceneKit.Add<tk2dUIScrollableArea>(screen.transform, "ScrollArea");
            GameObject content = SceneKit.Add(scrollArea.transform, "Content");
            // With a visible length of 800 and cells 160 high, five pack rows show at once.
            scrollArea.Set("m_contentContainer", content).Set("m_visibleAreaLength", 800f);
            LayoutGrid grid = SceneKit.Add<LayoutGrid>(content.transform, "Packs").Set("m_cellHeight", 160f);

            GameObject greyOut = SceneKit.Add(screen.transform, "GreyOut");
            // Starts inactive, so the shop opens without the grey-out over it.
            greyOut.SetActive(false);

            // The camera is looked up under the parent of screens, so screens must have a parent.
            // If no tk2dCamera is found there, the field is set to null.
            screen.GetComponent<ShopScreen>().Set("m_shopItemPackDisplayPrefab", PackTile()).Set("m_shopItemsLayoutGrid", grid)
                .Set("m_dismissUiItem", back).Set("m_shelfPrefab", SceneKit.Prefab("ShopShelf", null))
                .Set("m_screenCamera", screens.parent.GetComponentInChildren<tk2dCamera>(true)).Set("m_scrollArea", scrollArea)
                .Set("m_greyOutHierarchy", greyOut);
        }

        /// <summary>One pack of the shop list: its description, and a part for each state (for sale, on offer, owned, locked).</summary>
        private static GameObject PackTile()
        {
            // Made once, outside the tile's builder, and handed to the tile as a reference.
            GameObject itemPurchased = Popups.ItemPurchased();
            return SceneKit.Prefab("ShopPackTile", go =>
            {
                tk2dTextMesh description = Text(go.transform, "Description");
                tk2dUIItem info = Popups.Button(go.transform, "InfoButton", "Info");
                GameObject newToaster = Text(go.transform, "New", "NEW").gameObject;
                GameObject banner = SceneKit.Add(go.transform, "Banner");

                GameObject available = SceneKit.Add(go.transform, "ForSale");
                tk2dTextMesh availableTitle = Text(available.transform, "Title");
                CostLabelDisplayController availableCost = CostLabel(available.transform, "Cost");
                tk2dUIItem buy = Popups.Button(available.transform, "BuyButton", "Buy");

                GameObject onOffer = SceneKit.Add(go.transform, "OnOffer");
                tk2dTextMesh onOfferTitle = Text(onOffer.transform, "Title");
                tk2dTextMesh countdown = Text(onOffer.transform, "Countdown");
                CostLabelDisplayController onOfferCost = CostLabel(onOffer.transform, "Cost");
                tk2dUIItem buyOffer = Popups.Button(onOffer.transform, "BuyButton", "Buy");

                GameObject owned = SceneKit.Add(go.transform, "Owned");
                Text(owned.transform, "Label", "Owned");
                GameObject locked = SceneKit.Add(go.transform, "Locked");
                Text(locked.transform, "Label", "Locked");

                // Added before ShopItemIconDisplay because the setup below reads it back with
                // GetComponent. Added later, that field would get null.
                go.AddComponent<HighlightableHudElement>().Set("m_uiItem", info);
                go.AddComponent<ShopItemIconDisplay>().Set("m_shopItemOfferPopupPrefab", Popups.ShopOffer())
                    .Set("m_shopItemDetailPopupPrefab", Popups.ShopItemDetail()).Set("m_itemDescriptionText", new[] { description })
                    .Set("m_onOfferHierarchy", onOffer).Set("m_offerCountdown", countdown).Set("m_onOfferDescriptionText", onOfferTitle)
                    .Set("m_onOfferCostLabelDisplay", onOfferCost).Set("m_itemPurchasedPopup", itemPurchased)
                    .Set("m_availableHierarchy", available).Set("m_availableDescriptionText", availableTitle)
                    .Set("m_availableCostLabelDisplay", availableCost).Set("m_alreadyOwnedHierarchy", owned).Set("m_lockedHierarchy", locked)
                    .Set("m_bannerHierarchy", banner).Set("m_bannerText", Text(banner.transform, "Text"))
                    .Set("m_hudElement", go.GetComponent<HighlightableHudElement>()).Set("m_newToaster", newToaster)
                    .Set("m_showInfoButtons", new[] { info }).Set("m_directToPurchaseButton", new[] { buy, buyOffer });
            });
        }

        /// <summary>A balance shown as text that follows the currency's counter.</summary>
        private static void Counter(Transform parent, string name, Type fetch, string format)
        {
            // fetch must be a Component type. It sits on the same object as the text mesh, and the
            // display child finds the counter there through GetComponent(fetch).
            GameObject go = SceneKit.Add(parent, name, typeof(tk2dTextMesh), fetch);
            SceneKit.Add<SmartCounterDisplay>(go.transform, "Display").Set("m_textMesh", go.GetComponent<tk2dTextMesh>())
                .Set("m_format", format).Set("m_smartCounter", go.GetComponent(fetch));
        }

        /// <summary>
        /// A null text suits labels that a component fills in later, such as titles, costs and the
        /// countdown.
        /// </summary>
        internal static tk2dTextMesh Text(Transform parent, string name, string text = null)
        {
            tk2dTextMesh mesh = SceneKit.Add<tk2dTextMesh>(parent, name);
            mesh.text = text;
            return mesh;
        }

        /// <summary>A price or amount with the icon of its currency (the icons say which).</summary>
        internal static CostLabelDisplayController CostLabel(Transform parent, string name)
        {
            // Both currency icons are always made, and the controller is given both.
            GameObject go = SceneKit.Add(parent, name, typeof(tk2dTextMesh));
            GameObject beans = Text(go.transform, "BeansIcon", "beans").gameObject;
            GameObject gems = Text(go.transform, "GemsIcon", "gems").gameObject;
            return go.AddComponent<CostLabelDisplayController>().Set("m_textMesh", go.GetComponent<tk2dTextMesh>())
                .Set("m_softCurrencySpriteObject", beans).Set("m_hardCurrencySpriteObject", gems);
        }
    }
}
