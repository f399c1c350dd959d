/*
 * Checks that a popup handed to the popup manager while another is showing waits in its queue and
 * appears only after the first is dismissed; the half-second runs let each display settle before
 * the checks.
 */
using Player;
using UnityEngine;
using Xunit;
using ZalviZo;

namespace Tests
{
    public class PopupTests : GameTest
    {
        [Fact]
        public void AQueuedPopupShowsOnlyOnceTheOneBeforeItIsDismissed()
        {
            StartGame();
            GameObject first = Popups.DailyReward();
            GameObject second = Popups.Make(typeof(MessagePopup));
            UIPopupManager.Instance.DisplayPopup(first);
            UIPopupManager.Instance.DisplayPopup(second);
            EngineHost.RunFor(0.5f);

            Assert.NotNull(UIPopupManager.Instance.ActivePopup.GetComponent<DailyRewardPopup>());
            Assert.Null(GameObject.Find("MessagePopup(Clone)"));

            UIPopupManager.Instance.DismissCurrentPopup();
            EngineHost.RunFor(0.5f);

            Assert.NotNull(UIPopupManager.Instance.ActivePopup.GetComponent<MessagePopup>());
        }
    }
}
