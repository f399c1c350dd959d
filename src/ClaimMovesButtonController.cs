/*
 * Shows how many banked moves can be claimed and sends them to be reconciled on click. Start
 * enables the button only when at least one move is banked, Update rewrites the label every frame
 * from the current count, and a click greys the button and asks FindTeamMoveHandler to reconcile.
 */
using UnityEngine;

public class ClaimMovesButtonController : MonoBehaviour {

	//Private Serialized Members
	[SerializeField]
	private ZalviZo.UIPopUp m_popup;

	[SerializeField][NamedText]
	private string m_claimMovesButtonText;

	[SerializeField][NamedText]
	private string m_noMovesButtonText;

	[SerializeField]
	private tk2dTextMesh m_buttonTextMesh;

	[SerializeField]
	private tk2dSlicedSprite m_spriteBackground;

	[SerializeField]
	private Collider m_collider;

	[SerializeField]
	private tk2dUIItem m_uiItem;


	/// <summary>
	/// The enabled state is set only here and on click; Update changes just the text.
	/// </summary>
	void Start() {
		//Disable if no moves to claim
		int numberOfMoves = ZalviZo.Singleton<FindTeamMoveHandler>.Instance.GetNumberOfMovesBanked();
		this.SetButtonActive(numberOfMoves > 0);

		//Click Handling
		m_uiItem.OnClick += this.HandleOnClick;
	}

	void Update() {
		int numberOfMoves = ZalviZo.Singleton<FindTeamMoveHandler>.Instance.GetNumberOfMovesBanked();

		string buttonText = ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate(m_noMovesButtonText);
		// With moves banked, the claim text is a format string whose {0} takes the count.
		if (numberOfMoves > 0) {
			buttonText = ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate(m_claimMovesButtonText);
			buttonText = string.Format(buttonText, numberOfMoves);
		}

		m_buttonTextMesh.text = buttonText;
	}

	private void SetButtonActive(bool active) {
		m_collider.enabled = active;
		m_spriteBackground.color = active ? Color.white : Color.grey;
	}

	/// <summary>
	/// Greying out first blocks repeat clicks while the reconcile runs.
	/// </summary>
	private void HandleOnClick() {
		//Disable button
		this.SetButtonActive(false);

		//Try reconcile moves
		ZalviZo.Singleton<FindTeamMoveHandler>.Instance.ReconcileMoves();
	}
}
