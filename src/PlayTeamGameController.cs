using UnityEngine;

public class PlayTeamGameController : MonoBehaviour {
	//Serialised Members
	[NamedText]
	[SerializeField]
	private string m_canPlayText;

	[SerializeField][NamedText]
	private string m_alreadyPlayedText;

	[SerializeField]
	private ZalviZo.UIPopUp m_popup;

	[SerializeField]
	private tk2dUIItem m_playGameButton;

	[SerializeField]
	private tk2dUIItem m_dismissPopupButton;

	[SerializeField]
	private tk2dTextMesh m_playGameTextMesh;

	[SerializeField]
	private tk2dSlicedSprite m_playGameSprite;

	[SerializeField]
	private BoostImpController m_boostSelectionController;

	// Monobehaviour Methods
	void Start () {
		m_playGameButton.OnClick += this.HandlePlayGame;
		m_dismissPopupButton.OnClick += this.HandleDismiss;

		//Disable if already played today
		if (ZalviZo.Singleton<DailyChallengeManager>.Instance.GetTodaysLevelWasPlayed()) {
			m_playGameSprite.color = Color.grey;
			m_playGameTextMesh.text = ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate(m_alreadyPlayedText);
		} else {
			m_playGameTextMesh.text = ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate(m_canPlayText);
		}
	}

	private void HandlePlayGame() {
	}

	private void HandleDismiss() {
		//Clear out a boost that was temporarily selected
		m_boostSelectionController.RemoveBoost(false, true);

		//Dismiss popup
		m_popup.DismissPopup ();
	}
}
