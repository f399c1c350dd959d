/*
 * Builds the game's popup prefabs in code rather than in the scene. Each public method gets a root
 * from SceneKit.Prefab (usually through Make), and its build callback adds child text meshes,
 * buttons and layout grids. Chained Set calls then wire those children into the popup component's
 * named fields. Helper prefabs such as ReceivedCurrency, ItemPurchased and the shop rows are built
 * before the popup that needs them and are handed in as fields, so one call returns a small linked
 * group of prefabs. Button is the shared constructor for every clickable element.
 */
using System.Linq;
using System;
using UnityEngine;
using ZalviZo;

namespace Player
{
    /// <summary>The popup prefabs: each a root with the popup's components, kept out of the scene until shown.</summary>
    public static class Popups
    {
        /// <summary>A popup prefab whose root holds UIPopUp (unless the popup's own class is one) and the popup's component.</summary>
        public static GameObject Make(Type popup, Action<GameObject> build = null)
        {
            // When the popup class is already a UIPopUp, only that class is listed, so the root
            // gets one UIPopUp-type component and GetComponent<UIPopUp>() in the builders resolves
            // to it. Otherwise a plain UIPopUp is added first: Make(typeof(MessagePopup)) yields {
            // UIPopUp, MessagePopup } unless MessagePopup derives from UIPopUp.
            Type[] components = typeof(UIPopUp).IsAssignableFrom(popup) ? new[] { popup } : new[] { typeof(UIPopUp), popup };
            // The prefab takes the class's name, so DailyReward() produces a root named
            // "DailyRewardPopup".
            return SceneKit.Prefab(popup.Name, build, components);
        }

        /// <summary>A button with its label, and the collider that takes its touches (a lock turns it off).</summary>
        public static tk2dUIItem Button(Transform parent, string name, string label)
        {
            // The tk2dUIItem and the Collider share one object, so the item and its touch area
            // move and toggle together.
            tk2dUIItem button = SceneKit.Add(parent, name, typeof(tk2dUIItem), typeof(Collider)).GetComponent<tk2dUIItem>();
            // Each button holds exactly one text mesh, named Label. Message, BuyHardCurrency and
            // the shop rows find it again with GetComponentInChildren<tk2dTextMesh>(), so adding
            // another text mesh under a button could change which mesh they get. The label may be
            // empty or null and filled in later.
            SceneKit.Add<tk2dTextMesh>(button.transform, "Label").text = label;
            return button;
        }

        /// <summary>Today's reward, with the bonus for friends (or the offer to connect and invite them); collect closes it.</summary>
        public static GameObject DailyReward()
        {
            return Make(typeof(DailyRewardPopup), go =>
            {
                // Every child is added under this root, so it ends up inside the prefab.
                Transform t = go.transform;
                SceneKit.Add<tk2dTextMesh>(t, "Title").text = "Daily Reward";
                // The friends and no-friends layouts are separate sibling hierarchies, each with
                // its own count, bonus and button, so the popup can show one and hide the other.
                Transform hasFriends = SceneKit.Add(t, "HasFriends").transform;
                Transform noFriends = SceneKit.Add(t, "NoFriends").transform;
                // Both buttons feed the invite fields, but the no-friends one is named and
                // labelled Connect. Each reward is credited after a 0.5 second delay.
                go.GetComponent<DailyRewardPopup>().Set("m_hasFriendsHierarchy", hasFriends.gameObject).Set("m_noFriendsHierarchy", noFriends.gameObject)
                    .Set("m_baseRewardText", SceneKit.Add<tk2dTextMesh>(t, "BaseReward"))
                    .Set("m_hasFriendsNumberOfFriendsText", SceneKit.Add<tk2dTextMesh>(hasFriends, "NumberOfFriends"))
                    .Set("m_hasFriendsFriendBonusText", SceneKit.Add<tk2dTextMesh>(hasFriends, "FriendBonus"))
                    .Set("m_hasFriendsInviteFriendsButton", Button(hasFriends, "InviteFriendsButton", "Invite Friends"))
                    .Set("m_noFriendsNumberOfFriendsText", SceneKit.Add<tk2dTextMesh>(noFriends, "NumberOfFriends"))
                    .Set("m_noFriendsFriendBonusText", SceneKit.Add<tk2dTextMesh>(noFriends, "FriendBonus"))
                    .Set("m_noFriendsInviteFriendsButton", Button(noFriends, "ConnectButton", "Connect"))
                    .Set("m_delayBeforeCreditBaseReward", 0.5f).Set("m_delayBeforeCreditFriendBonus", 0.5f);
                // Collect is the only dismiss button, so pressing it closes the popup.
                go.GetComponent<UIPopUp>().Set("m_dismissButtons", new[] { Button(t, "CollectButton", "Collect") });
            });
        }

        /// <summary>The pre-game boost choice: one imp a colour, each with its button and selected mark.</summary>
        public static GameObject BoostImps(Transform parent)
        {
            // Unlike the popups, this is added directly under the given parent, not built as a
            // separate prefab.
            GameObject boosts = SceneKit.Add(parent, "Boosts", typeof(BoostImpController));
            // The order of this array sets the order of the seven entries in m_imps.
            BoostType[] colours = { BoostType.Red, BoostType.Blue, BoostType.Green, BoostType.Orange, BoostType.Purple, BoostType.Yellow, BoostType.White };
            boosts.GetComponent<BoostImpController>().SetItems("m_imps", colours.Select(colour =>
            {
                // The enum's name forms both the object name and the label, so Red gives "RedImp"
                // with a "Red Boost" button.
                GameObject imp = SceneKit.Add(boosts.transform, colour + "Imp");
                // Each entry is a flat list of alternating field names and values, setting four
                // fields on one imp record.
                return new object[]
                {
                    "m_boostType", colour, "m_root", imp, "m_button", Button(imp.transform, "Button", colour + " Boost"),
                    "m_selectedHierarchy", SceneKit.Add(imp.transform, "Selected")
                };
            }).ToArray());
            return boosts;
        }

        /// <summary>A popup that tells one thing, with an OK button that closes it.</summary>
        public static GameObject Notice(string name, string text)
        {
            // This goes straight to SceneKit.Prefab with UIPopUp alone, so the root takes the
            // caller's name rather than a class name.
            return SceneKit.Prefab(name, go =>
            {
                SceneKit.Add<tk2dTextMesh>(go.transform, "Text").text = text;
                // OK is the sole dismiss button.
                go.GetComponent<UIPopUp>().Set("m_dismissButtons", new[] { Button(go.transform, "OkButton", "OK") });
            }, typeof(UIPopUp));
        }

        /// <summary>The generic message: a title and body with one OK button, or confirm and cancel.</summary>
        public static GameObject Message()
        {
            return Make(typeof(MessagePopup), go =>
            {
                Transform t = go.transform;
                // The one-button and two-button layouts are kept as separate objects so
                // MessagePopup can switch between them.
                Transform layout1 = SceneKit.Add(t, "OneButton").transform;
                Transform layout2 = SceneKit.Add(t, "TwoButtons").transform;
                // Button labels start empty; their text meshes are passed in below so MessagePopup
                // can write the real captions.
                tk2dUIItem ok = Button(layout1, "OkButton", "");
                tk2dUIItem confirm = Button(layout2, "ConfirmButton", "");
                tk2dUIItem cancel = Button(layout2, "CancelButton", "");
                go.GetComponent<MessagePopup>().Set("m_titleTextMesh", SceneKit.Add<tk2dTextMesh>(t, "Title"))
                    .Set("m_bodyTextMesh", SceneKit.Add<tk2dTextMesh>(t, "Body")).Set("m_layout1", layout1.gameObject).Set("m_layout2", layout2.gameObject)
                    .Set("m_okButton1", ok).Set("m_okButton1TextMesh", ok.GetComponentInChildren<tk2dTextMesh>())
                    .Set("m_okButton2", confirm).Set("m_okButton2TextMesh", confirm.GetComponentInChildren<tk2dTextMesh>())
                    .Set("m_cancelButton", cancel).Set("m_cancelButtonTextMesh", cancel.GetComponentInChildren<tk2dTextMesh>());
                // Only the single-layout OK closes the popup through UIPopUp. Confirm and cancel
                // reach MessagePopup only through its fields.
                go.GetComponent<UIPopUp>().Set("m_dismissButtons", new[] { ok });
            });
        }

        /// <summary>The gem shop: one row per gem pack the store lists.</summary>
        public static GameObject BuyHardCurrency()
        {
            // One received-currency prefab is shared by every gem row and by the watch-ad popup
            // built further down.
            GameObject receivedCurrency = ReceivedCurrency();
            // The row is a template held in m_productItemPrefab, and the popup fills its Packs
            // grid with copies of it.
            GameObject row = SceneKit.Prefab("GemPackRow", go =>
            {
                // The cost label is the buy button's own text mesh, so the button starts with no
                // text and shows the price once filled in.
                tk2dUIItem buy = Popups.Button(go.transform, "BuyButton", null);
                GameObject banner = SceneKit.Add(go.transform, "Banner");
                go.AddComponent<IAPProductItem>().Set("m_receivedMonehPopup", receivedCurrency)
                    .Set("m_nameLabel", ShopBuilder.Text(go.transform, "Name")).Set("m_uiItem", buy)
                    .Set("m_costLabel", buy.GetComponentInChildren<tk2dTextMesh>()).Set("m_text01", ShopBuilder.Text(go.transform, "Text01"))
                    .Set("m_text02", ShopBuilder.Text(go.transform, "Text02")).Set("m_text03", ShopBuilder.Text(go.transform, "Text03"))
                    .Set("m_bannerHierarchy", banner).Set("m_bannerText", ShopBuilder.Text(banner.transform, "Text"));
            });
            // The gem shop takes the row template and the watch-ad popup, so both must exist
            // before this callback runs.
            return Make(typeof(BuyHardCurrencyPopup), go =>
            {
                ShopBuilder.Text(go.transform, "Title", "Get More Gems");
                GameObject needMoreGems = SceneKit.Add(go.transform, "NeedMoreGems");
                ShopBuilder.Text(needMoreGems.transform, "Label", "You need more gems:");
                // The NeedMoreGems group holds the shortfall display, and the popup can hide it as
                // a whole.
                go.GetComponent<BuyHardCurrencyPopup>().Set("m_productItemPrefab", row)
                    .Set("m_productLayoutGrid", SceneKit.Add<LayoutGrid>(go.transform, "Packs"))
                    .Set("m_closeButton", Popups.Button(go.transform, "CloseButton", "Close")).Set("m_needMoreGemsHierarchy", needMoreGems)
                    .Set("m_gemsNeededDisplay", ShopBuilder.CostLabel(needMoreGems.transform, "GemsNeeded"))
                    .Set("m_watchAdForGemsPopup", WatchAdForGems(receivedCurrency));
            });
        }

        /// <summary>
        /// Offered when the player closes the gem shop without buying, or the lives popup with no lives, if an ad is ready
        /// (the lives offer shows no received-currency popup, which would name the lives as gems).
        /// </summary>
        public static GameObject WatchAdForGems(GameObject receivedCurrency, string title = "Watch a video for free gems?",
            WatchAdForGemsPopup.RewardType reward = WatchAdForGemsPopup.RewardType.HardCurrency, int zoneIndex = 0)
        {
            // The caller's title, reward type and zone index are captured by the build callback,
            // so each call can make a differently configured prefab.
            GameObject popup = Make(typeof(WatchAdForGemsPopup), go =>
            {
                ShopBuilder.Text(go.transform, "Title", title);
                go.GetComponent<WatchAdForGemsPopup>().Set("m_rewardType", reward).Set("m_zoneIndex", zoneIndex)
                    .Set("m_uiItem", Popups.Button(go.transform, "WatchButton", "Watch")).Set("m_popup", go.GetComponent<UIPopUp>())
                    .Set("m_closeButton", Popups.Button(go.transform, "CloseButton", "No Thanks"));
            });
            // The received-currency popup is set after Make returns, using whatever the caller
            // passed.
            popup.GetComponent<WatchAdForGemsPopup>().Set("m_receivedCurrencyPopup", receivedCurrency);
            return popup;
        }

        /// <summary>The player is short of beans: how many, and the gems that would make them up.</summary>
        public static GameObject CannotAffordSoftCurrency()
        {
            // Only the missing-beans amount and the gem top-up cost are left for the popup to
            // fill; the three labels have fixed text.
            return Make(typeof(CannotAffordSoftCurrencyPopup), go =>
            {
                ShopBuilder.Text(go.transform, "Title", "Not Enough Beans");
                ShopBuilder.Text(go.transform, "MissingLabel", "Beans missing:");
                ShopBuilder.Text(go.transform, "TopUpLabel", "Make them up with:");
                go.GetComponent<CannotAffordSoftCurrencyPopup>().Set("m_missingSoftCurrencyDisplay", ShopBuilder.CostLabel(go.transform, "Missing"))
                    .Set("m_topUpCostDisplay", ShopBuilder.CostLabel(go.transform, "TopUpCost"))
                    .Set("m_topUpButton", Popups.Button(go.transform, "TopUpButton", "Top Up"))
                    .Set("m_cancelButton", Popups.Button(go.transform, "CancelButton", "Cancel"));
            });
        }

        /// <summary>
        /// Confirmation shown after a shop purchase; its OK button is its dismiss button, so
        /// pressing OK closes it.
        /// </summary>
        public static GameObject ItemPurchased()
        {
            return Make(typeof(ItemPurchasedPopup), go =>
            {
                ShopBuilder.Text(go.transform, "Title", "Purchased!");
                go.GetComponent<UIPopUp>().Set("m_dismissButtons", new[] { Popups.Button(go.transform, "OkButton", "OK") });
            });
        }

        /// <summary>
        /// Announces currency the player has received. The title is chosen by currency through the
        /// received_gems_title or received_beans_title key, and the amount goes into the Amount
        /// cost label.
        /// </summary>
        public static GameObject ReceivedCurrency()
        {
            return Make(typeof(ReceivedCurrencyPopup), go =>
            {
                go.GetComponent<ReceivedCurrencyPopup>().Set("m_popup", go.GetComponent<UIPopUp>())
                    .Set("m_titleTextMesh", ShopBuilder.Text(go.transform, "Title")).Set("m_namedTextTitleGems", "received_gems_title")
                    .Set("m_namedTextTitleBeans", "received_beans_title").Set("m_costDisplayReceived", ShopBuilder.CostLabel(go.transform, "Amount"))
                    .Set("m_uiItem", Popups.Button(go.transform, "OkButton", "OK"));
            });
        }

        /// <summary>One regular shop pack in detail, with its buy button.</summary>
        public static GameObject ShopItemDetail()
        {
            // One ItemPurchased prefab is shared by every detail row this shop creates.
            GameObject itemPurchased = ItemPurchased();
            GameObject detail = SceneKit.Prefab("ShopItemDetail", go =>
            {
                GameObject purchase = SceneKit.Add(go.transform, "Purchase");
                // The buy button sits in the Purchase group, so hiding that group hides the button
                // and its cost label together.
                tk2dUIItem buy = Popups.Button(purchase.transform, "BuyButton", "Buy");
                GameObject banner = SceneKit.Add(go.transform, "Banner");
                go.AddComponent<ShopItemDetailDisplay>().Set("m_text01", ShopBuilder.Text(go.transform, "Title"))
                    .Set("m_text02", ShopBuilder.Text(go.transform, "Description")).Set("m_text03", ShopBuilder.Text(go.transform, "Strikethrough"))
                    .Set("m_purchaseUIItem", buy).Set("m_purchaseButtonHierarchy", purchase).Set("m_buyButton", buy.gameObject)
                    .Set("m_costLabelDisplay", ShopBuilder.CostLabel(purchase.transform, "Cost"))
                    .Set("m_purchasedMessage", ShopBuilder.Text(go.transform, "Purchased", "Purchased").gameObject)
                    .Set("m_bannerHierarchy", banner).Set("m_bannerText", ShopBuilder.Text(banner.transform, "Text"))
                    .Set("m_itemPurchasedPopup", itemPurchased);
            });
            // ShopPopup lays copies of the detail template into the Pack grid and closes through
            // the Close button.
            return Make(typeof(ShopPopup), go =>
            {
                go.GetComponent<ShopPopup>().Set("m_itemDetailPrefab", detail).Set("m_layoutGrid", SceneKit.Add<LayoutGrid>(go.transform, "Pack"))
                    .Set("m_dismissUiItem", Popups.Button(go.transform, "CloseButton", "Close"));
            });
        }

        /// <summary>One offer in detail: its countdown, the price it replaces and its buy button.</summary>
        public static GameObject ShopOffer()
        {
            // Offer rows also share a single ItemPurchased prefab.
            GameObject itemPurchased = ItemPurchased();
            GameObject detail = SceneKit.Prefab("OfferDetail", go =>
            {
                GameObject purchase = SceneKit.Add(go.transform, "Purchase");
                // WasCost shows an earlier in-game cost as a cost label. WasPrice shows an earlier
                // real-money price as plain text, so each offer can use whichever one fits.
                GameObject previousCost = SceneKit.Add(go.transform, "WasCost");
                GameObject previousPrice = SceneKit.Add(go.transform, "WasPrice");
                GameObject banner = SceneKit.Add(go.transform, "Banner");
                // The discount banner is its own hierarchy with its own text, apart from the
                // general banner.
                GameObject discountBanner = SceneKit.Add(go.transform, "DiscountBanner");
                go.AddComponent<OfferDetailDisplay>().Set("m_text01", ShopBuilder.Text(go.transform, "Title"))
                    .Set("m_text02", ShopBuilder.Text(go.transform, "Description")).Set("m_text03", ShopBuilder.Text(go.transform, "Strikethrough"))
                    .Set("m_offerCountdown", ShopBuilder.Text(go.transform, "Countdown"))
                    .Set("m_purchaseUIItem", Popups.Button(purchase.transform, "BuyButton", "Buy")).Set("m_purchaseButtonHierarchy", purchase)
                    .Set("m_costLabelDisplay", ShopBuilder.CostLabel(purchase.transform, "Cost"))
                    .Set("m_previousCostInGamePurchaseHierarchy", previousCost).Set("m_previousCostDisplay", ShopBuilder.CostLabel(previousCost.transform, "Cost"))
                    .Set("m_previousCostIAPHierarchy", previousPrice).Set("m_previousCostActualMoneyTextMesh", ShopBuilder.Text(previousPrice.transform, "Price"))
                    .Set("m_bannerHierarchy", banner).Set("m_bannerText", ShopBuilder.Text(banner.transform, "Text"))
                    .Set("m_discountBannerHierarchy", discountBanner).Set("m_discountBannerText", ShopBuilder.Text(discountBanner.transform, "Text"))
                    .Set("m_itemPurchasedPopup", itemPurchased);
            });
            // ShopOfferPopUp fills its Offer grid from the detail template and closes through its
            // Close button.
            return Make(typeof(ShopOfferPopUp), go =>
            {
                go.GetComponent<ShopOfferPopUp>().Set("m_offerItemPrefab", detail).Set("m_layoutGrid", SceneKit.Add<LayoutGrid>(go.transform, "Offer"))
                    .Set("m_dismissUiItem", Popups.Button(go.transform, "CloseButton", "Close"));
            });
        }
    }
}
