/*
 * Drives the shop through its UI. Each test starts the game, opens ShopScreen, taps tiles and
 * popup buttons by child path, then checks balances, purchased upgrades, timed bonuses and which
 * popup is on top. The helpers pump frames between taps. The tests assume a starting balance of
 * 500 beans and 10 gems, as the unpaid-store case asserts. GoogleIAB.TestNextPurchasePaid decides
 * whether the next store purchase comes back paid.
 */
using System;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;
using ZalviZo;

namespace Tests
{
    public class ShopTests : GameTest
    {
        /// <summary>Starts the game, waits for the start screen and the store's listing, and opens the shop.</summary>
        private static void OpenShop()
        {
            // Waiting for the listing as well as the start button keeps the shop from opening
            // before IAPOffers has items to show.
            Scenes.Start();
            WaitUntil(() => GameObject.Find("StartScreen/m_startButton") != null);
            WaitUntil(() => IAPOffers.Instance.HasItems);
            UIScreenManager.Instance.ShowScreen("ShopScreen");
            EngineHost.RunFor(0.2f);
        }

        /// <summary>
        /// Pumps up to 2000 frames until the condition holds, then asserts it, so a condition that
        /// never comes true fails the test instead of hanging.
        /// </summary>
        private static void WaitUntil(Func<bool> condition)
        {
            for (int i = 0; i < 2000 && !condition(); i++)
            {
                EngineHost.Frame();
            }
            Assert.True(condition());
        }

        /// <summary>Taps a button of the shop's tile for a pack, e.g. "ForSale/BuyButton".</summary>
        private static void TapTile(string packId, string button)
        {
            // Single throws unless exactly one tile carries the pack id, so a missing or
            // duplicated pack fails here. The 0.2 second run lets the tap's popup appear.
            ShopItemIconDisplay tile = UnityEngine.Object.FindObjectsOfType<ShopItemIconDisplay>().Single(t => t.ItemPackData.Id == packId);
            Touch.Tap(tile.transform.Find(button).gameObject);
            EngineHost.RunFor(0.2f);
        }

        private static T ActivePopup<T>() where T : Component
        {
            // Returns null when no popup is open, and also when the open popup has no T component.
            return UIPopupManager.Instance.ActivePopup == null ? null : UIPopupManager.Instance.ActivePopup.GetComponent<T>();
        }

        private static PlayerStatusModel Status
        {
            get { return SaveData.Instance.StatusModel; }
        }

        /// <summary>
        /// With 500 beans, a 550 cost is 50 short and one gem covers it, while 601 is 101 short and
        /// one gem does not. An 11-gem price against 10 gems fails however many beans there are.
        /// </summary>
        [Theory]
        [InlineData(PurchaseCurrency.SoftCurrency, 500, 500, 0, PlayerCanAffordOrConvertStates.AnyCurrencyCanAffordOriginal)]
        [InlineData(PurchaseCurrency.SoftCurrency, 550, 500, 1, PlayerCanAffordOrConvertStates.SoftCurrencyCanAffordToTopUp)]
        [InlineData(PurchaseCurrency.SoftCurrency, 601, 500, 1, PlayerCanAffordOrConvertStates.SoftCurrencyCannotAffordToTopUp)]
        [InlineData(PurchaseCurrency.HardCurrency, 11, 5000, 10, PlayerCanAffordOrConvertStates.HardCurrencyCannotAffordOriginal)]
        public void AffordabilityFollowsBalancesAndTheTopUpRate(PurchaseCurrency currency, int cost, int beans, int gems, PlayerCanAffordOrConvertStates expected)
        {
            OpenShop();
            Status.SoftCurrency = beans;
            Status.HardCurrency = gems;

            Assert.Equal(expected, CurrencyManager.Instance.GetPlayerCanAffordOrConvertState(currency, cost));
        }

        [Fact]
        public void BuyingAPackWithBeansChargesGrantsAndSaves()
        {
            OpenShop();

            TapTile("pack_extra_moves", "ForSale/BuyButton");

            // Going from 500 beans to 100 means the pack cost 400. The reset and restart below
            // show that the charge was saved, not just held in memory.
            Assert.Equal(100, Status.SoftCurrency);
            Assert.True(SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("extraMovesOnStart"));
            Assert.NotNull(ActivePopup<ItemPurchasedPopup>());
            EngineHost.Reset();
            Scenes.Start();
            WaitUntil(() => SaveData.Instance != null && SaveData.Instance.Initialised);
            Assert.Equal(100, Status.SoftCurrency);
        }

        [Fact]
        public void TheMoreLivesPackGrantsATimedBonusThatIsKeptUntilItExpires()
        {
            OpenShop();
            Status.SoftCurrency = 900;

            TapTile("pack_increase_life_cap", "ForSale/BuyButton");
            DateTime expiry = SaveData.Instance.BoostModel.TimedBonusExpiryTimes[TimedBonusTypes.UnlimitedLives];
            // The bonus lasts two hours, and the one-minute lower bound allows for the time the
            // tap and its frames took.
            Assert.InRange(expiry, DateTime.UtcNow.AddHours(2).AddMinutes(-1), DateTime.UtcNow.AddHours(2));
            EngineHost.Reset();
            Scenes.Start();
            WaitUntil(() => SaveData.Instance != null && SaveData.Instance.Initialised);
            EngineHost.RunFor(1f);
            Assert.Equal(expiry, SaveData.Instance.BoostModel.TimedBonusExpiryTimes[TimedBonusTypes.UnlimitedLives]);

            // Setting the expiry to now and running a few frames must drop the entry from both the
            // dictionary and its string form, which becomes {}.
            SaveData.Instance.BoostModel.TimedBonusExpiryTimes[TimedBonusTypes.UnlimitedLives] = DateTime.UtcNow;
            EngineHost.RunFor(0.1f);
            Assert.Empty(SaveData.Instance.BoostModel.TimedBonusExpiryTimes);
            Assert.Equal("{}", SaveData.Instance.BoostModel.TimedBonusExpiryTimesString);
        }

        [Fact]
        public void ShortBeansAreToppedUpWithGemsOnlyWhenThePlayerAgrees()
        {
            OpenShop();

            TapTile("pack_increase_life_cap", "ForSale/BuyButton");
            CannotAffordSoftCurrencyPopup popup = ActivePopup<CannotAffordSoftCurrencyPopup>();
            // Until TopUpButton is tapped, beans stay at 500. Afterwards all 500 are spent and 4
            // of the 10 gems cover the rest.
            Assert.Equal(500, Status.SoftCurrency);
            Touch.Tap(popup.transform.Find("TopUpButton").gameObject);
            EngineHost.RunFor(0.2f);

            Assert.Equal(0, Status.SoftCurrency);
            Assert.Equal(6, Status.HardCurrency);
            Assert.True(SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("increaseLifeCap"));
        }

        [Fact]
        public void AnOfferShowsItsCountdownAndTooFewGemsOpenTheGemShop()
        {
            OpenShop();
            TapTile("pack_faster_swap_pieces", "InfoButton");
            OfferDetailDisplay offer = ActivePopup<ShopOfferPopUp>().GetComponentInChildren<OfferDetailDisplay>();
            // The countdown must read hours:minutes:seconds, with hours of any length and two
            // digits each for minutes and seconds.
            Assert.Matches(@"^\d+:\d\d:\d\d$", offer.transform.Find("Countdown").GetComponent<tk2dTextMesh>().text);

            Touch.Tap(offer.transform.Find("Purchase/BuyButton").gameObject);
            EngineHost.RunFor(0.2f);

            Assert.NotNull(ActivePopup<BuyHardCurrencyPopup>());
            // Too few gems open the gem shop and charge nothing, so the balance stays at 10.
            Assert.Equal(10, Status.HardCurrency);
        }

        [Fact]
        public void AnUnpaidStoreAnswerGrantsNothingAndSaysSo()
        {
            OpenShop();

            TapTile("pack_starter", "ForSale/BuyButton");

            // Without TestNextPurchasePaid the store answer is unpaid, so balances stay at 500 and
            // 10 and a Store Unavailable message shows.
            Assert.Equal(500, Status.SoftCurrency);
            Assert.Equal(10, Status.HardCurrency);
            Assert.False(SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("firstIncreaseLifeCap"));
            Assert.Equal("Store Unavailable", ActivePopup<MessagePopup>().transform.Find("Title").GetComponent<tk2dTextMesh>().text);
        }

        [Fact]
        public void APaidStoreAnswerGrantsThePackOnce()
        {
            OpenShop();
            GoogleIAB.TestNextPurchasePaid = true;

            TapTile("pack_starter", "ForSale/BuyButton");

            // The starter pack adds 1500 beans and 30 gems to the starting 500 and 10.
            Assert.Equal(2000, Status.SoftCurrency);
            Assert.Equal(40, Status.HardCurrency);
            Assert.True(SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("firstIncreaseLifeCap"));
        }

        [Fact]
        public void GemsBoughtDuringATopUpPayForTheRest()
        {
            OpenShop();
            TapTile("pack_bean_magnet", "ForSale/BuyButton");
            Touch.Tap(ActivePopup<CannotAffordSoftCurrencyPopup>().transform.Find("TopUpButton").gameObject);
            EngineHost.RunFor(0.2f);
            GoogleIAB.TestNextPurchasePaid = true;

            // Buying the first gem product raises gems from 10 to 60. Once the receipt popup
            // closes, the beans popup is back, and the second top-up spends 15 gems and all the
            // beans.
            Touch.Tap(ActivePopup<BuyHardCurrencyPopup>().GetComponentsInChildren<IAPProductItem>()[0].transform.Find("BuyButton").gameObject);
            EngineHost.RunFor(0.2f);
            Assert.Equal(60, Status.HardCurrency);
            Touch.Tap(ActivePopup<ReceivedCurrencyPopup>().transform.Find("OkButton").gameObject);
            EngineHost.RunFor(0.2f);
            Touch.Tap(ActivePopup<CannotAffordSoftCurrencyPopup>().transform.Find("TopUpButton").gameObject);
            EngineHost.RunFor(0.2f);

            Assert.Equal(0, Status.SoftCurrency);
            Assert.Equal(45, Status.HardCurrency);
            Assert.True(SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("currencyEarnedMultiplier"));
        }
    }
}
