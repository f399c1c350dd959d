using System.Collections;
using ZalviZo;
using UnityEngine;

public class FoundDailyChallengeMovePopup : MonoBehaviour
{
	/// <summary>
	/// The popup object.
	/// </summary>
	[SerializeField]
	private UIPopUp m_popup;

	/// <summary>
	/// The tk2d ui item for the popup button which will dismiss the popup.
	/// </summary>
	[SerializeField]
	private tk2dUIItem m_dismissPopupItem;

	/// <summary>
	/// The popup auto dismiss object, used to dismiss the popup after a given delay.
	/// </summary>
	[SerializeField]
	private DismissPopupAfterDelay m_popupAutoDismiss;

	/// <summary>
	/// The display controller.
	/// </summary>
	[SerializeField]
	private MoveFoundDisplayController m_displayControl;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public void Start()
	{
		// Without a Parse login the auto-dismiss is held back until login finishes, so the popup
		// cannot close mid-login.
		if(!ParseStateManager.Instance.IsLoggedInToParse)
		{
			m_popupAutoDismiss.enabled = false;
			StartCoroutine(WaitForParseLoggedIn());
		}
		
		//listen for user dismissing the popup
		m_dismissPopupItem.OnClick += this.HandleDismissButtonPress;
		m_popup.OnPopupDismissed += this.HandleOnPopupDismissed;
		m_popup.OnPopupShown += this.HandleOnPopupShown;
	}

	/// <summary>
	/// Handle the on popup shown event.
	/// </summary>
	/// <param name="obj">Object.</param>
	private void HandleOnPopupShown(UIPopUp obj)
	{
		// When logged out, the animation is started by the login wait instead.
		if(ParseStateManager.Instance.IsLoggedInToParse)
		{
			m_displayControl.StartAnimationSequence();
		}
	}

	/// <summary>
	/// Handles the on popup dismissed event
	/// </summary>
	/// <param name="obj"></param>
	void HandleOnPopupDismissed(UIPopUp obj)
	{
		// Banked moves cannot be reconciled without a Parse login, so they are dropped.
		if(!ParseStateManager.Instance.IsLoggedInToParse)
		{
			//if still not logged in remove all removal banked moves
			FindTeamMoveHandler.Instance.ClearBankedMoves();
		}
		else
		{
			FindTeamMoveHandler.Instance.ReconcileMoves(null);
		}
	}

	/// <summary>
	/// Wait for parse to login before starting the display sequence.
	/// </summary>
	private IEnumerator WaitForParseLoggedIn()
	{
		//wait for the user manager to be busy - which is likely to be set up logging into parse
		while(!UserManager.Instance.IsBusy)
		{
			// First waits for the user manager to become busy, so the busy loop below tracks an
			// actual login attempt.
			yield return null;
		}
		//disable input during login phase
		InputLayerInterface.Instance.DisableAllLayers();
		
		//wait for user login callback
		while(UserManager.Instance.IsBusy)
		{
			yield return null;
		}
		//renable input
		InputLayerInterface.Instance.EnableAllLayers();
		// Waits one more frame after login so the Parse logged-in state can settle before it is
		// read.
		yield return null;

		if(ParseStateManager.Instance.IsLoggedInToParse)
		{
			m_displayControl.StartAnimationSequence();
			// Re-enabled here because Start disabled it while logged out.
			m_popupAutoDismiss.enabled = true;
			m_popupAutoDismiss.DismissAfterDelay();
		}
		else
		{
			//if still not logged in dismiss during login
			m_popup.DismissPopup();
		}
	}
	
	/// <summary>
	/// Handles the dismiss button getting pressed.
	/// </summary>
	private void HandleDismissButtonPress()
	{
		//dismiss the popup.
		m_popup.DismissPopup();
	}
}
