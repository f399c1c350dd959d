using UnityEngine;
using System;
using ZalviZo;

/// <summary>
/// The tappable lost imp logic - which grants players a fast imp every X hours
/// </summary>
public class TappableImpRegenController : MonoBehaviour {
    private bool m_initialised = false;

    #region - MONOBEHAVIOURS
	private void Update () {

        // Set-up is deferred until both config and save data are ready, and that frame does no
        // regeneration.
        if (m_initialised == false) {

            // So we need to wait until both the Configuration and the SaveData is loaded before setting ourselves up

            if (SaveData.Instance.Initialised && Configuration.Instance.Initialised) {
                m_initialised = true;
            }

            return;
        }

		PlayerBoostModel boostModel = SaveData.Instance.BoostModel;

		RegenerateTappableImps(boostModel);

		return;
	}

	private void RegenerateTappableImps(PlayerBoostModel boostModel) {

		// The timer starts only once the player has none left, so no cooldown runs while an imp is
		// still held.
		if (boostModel.TappableImpRegenTime == null && boostModel.TappableImps < 1) {
			boostModel.TappableImpRegenTime = DateTime.UtcNow;
		}

		if (boostModel.TappableImpRegenTime != null) {
			int cooldown = Configuration.Current.MiscData.TappableImpsCooldownInHours;
			// With a 6 hour cooldown, a timer started at 10:00 UTC grants the imps after 16:00
			// UTC.
			DateTime timeToCheck = ((DateTime)boostModel.TappableImpRegenTime).AddHours(cooldown);

			if (timeToCheck < DateTime.UtcNow) {
				DebugLog.Log("[TappableImpRegenController] Granting tappable imp!");
				// The count is set to the configured amount rather than added, and the timer is
				// cleared until the stock runs out again.
				boostModel.TappableImps = Configuration.Current.MiscData.NumberOfTappableImpsAtOnce;
				boostModel.TappableImpRegenTime = null;
			}
		}
	}
    #endregion
}
