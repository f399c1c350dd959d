/*
 * Fills a gift-received panel. The title comes from the given localisation key and the thanked and
 * unthanked messages come from fixed keys; each is a format string whose {0} takes the player
 * name.
 */
using UnityEngine;

public class GiftReceivedDisplayController : MonoBehaviour {

	[SerializeField]
	private tk2dTextMesh m_giftReceivedTitle;

	[SerializeField]
	private tk2dTextMesh m_thankedTextMesh;

	[SerializeField]
	private tk2dTextMesh m_unthankedTextMesh;

	//Members
	public void SetGiftReceived(string localisedKey, string playerName) {
		string title = ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate(localisedKey);
		m_giftReceivedTitle.text = string.Format(title, playerName);

		string thankedMessage = ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate("THANKED_FOR_GIFT");
		m_thankedTextMesh.text = string.Format(thankedMessage, playerName);

		string unthankedMessage = ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate("THANK_FOR_GIFT");
		m_unthankedTextMesh.text = string.Format(unthankedMessage, playerName);
	}
}
