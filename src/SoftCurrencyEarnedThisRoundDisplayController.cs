using ZalviZo;
using UnityEngine;

/// <summary>
/// The logic for the soft currency earned this round text
/// </summary>
public class SoftCurrencyEarnedThisRoundDisplayController : MonoBehaviour {
	#region -- MEMBER VARIABLES

	///<summary> The text to use when displaying how much soft currency has been earned this round </summary>
	[SerializeField] private tk2dTextMesh m_softCurrencyValueText;

	#endregion

	#region -- MONOBEHAVIOUR

	private void Update () {
		// Session data is read only once the save has loaded.
		if (SaveData.Instance.Initialised == false) {
			return;
		}

		int currencyEarned = SessionData.Instance.GetCurrentLevelSessionData().GetCurrencyEarnedByDestroyingPieces();
		// The n0 format adds group separators with no decimals, so 12345 shows as "12,345" in an
		// English culture.
		m_softCurrencyValueText.text = string.Format("{0:n0}", currencyEarned);
	}

	#endregion
}
