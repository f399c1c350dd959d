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

	/// <summary>
	/// Plays today's board, once a day: the boost picked here goes on the session, the popup closes
	/// and the round begins.
	/// </summary>
	private void HandlePlayGame() {
		if (ZalviZo.Singleton<DailyChallengeManager>.Instance.GetTodaysLevelWasPlayed()) {
			return;
		}
		ZalviZo.Singleton<SessionData>.Instance.GetCurrentLevelSessionData().SetPreGameBoostForCurrentAttempt(m_boostSelectionController.GetSelectedBoost());
		m_popup.DismissPopup();
		ZalviZo.Singleton<GameFlowCoordinator>.Instance.SelectLevel(new LevelReference(ZalviZo.Singleton<DailyChallengeManager>.Instance.GetTodaysLevel()), true);
	}

	private void HandleDismiss() {
		//Clear out a boost that was temporarily selected
		m_boostSelectionController.RemoveBoost(false, true);

		//Dismiss popup
		m_popup.DismissPopup ();
	}
}
