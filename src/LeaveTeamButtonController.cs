/*
 * Asks for confirmation before leaving the team. A click builds a localised popup whose body names
 * the current team, queues it to show next and dismisses the popup holding this button. OK starts
 * TeamManager.LeaveTeam, and Cancel shows the original popup again from its saved prefab and data.
 */
using UnityEngine;

public class LeaveTeamButtonController : MonoBehaviour {
	//Serialized members
	[SerializeField]
	private ZalviZo.UIPopUp m_popup;

	[SerializeField]
	private tk2dUIItem m_uiItem;

	[SerializeField]
	private tk2dSlicedSprite m_uiItemBackground;

	[SerializeField][NamedText]
	private string m_confirmLeaveTeamTitle;

	[SerializeField][NamedText]
	private string m_confirmLeaveTeamBody;

	[NamedText]
	[SerializeField]
	private string m_confirmLeaveTeamOkButton;	

	[SerializeField][NamedText]
	private string m_confirmLeaveTeamCancelButton;


	//Monobehaviour Methods
	void Start () {
		m_uiItem.OnClick += this.LeaveTeam;
	}

	//Other members
	private void LeaveTeam() {
		string title = ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate(m_confirmLeaveTeamTitle);

		string body = ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate(m_confirmLeaveTeamBody);
		body = string.Format (body, TeamManager.Instance.TeamName);

		string okButtonText = ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate(m_confirmLeaveTeamOkButton);

		string cancelButtonText = ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate(m_confirmLeaveTeamCancelButton);

		System.Action okCallback = () => {
			//Leave the team
			TeamManager.Instance.StartCoroutine(TeamManager.Instance.LeaveTeam());
		};

		System.Action cancelCallback = () => {
			ZalviZo.Singleton<ZalviZo.UIPopupManager>.Instance.DisplayPopup(m_popup.Data.Prefab, m_popup.Data);	
		};

		ZalviZo.Singleton<CommonUtils>.Instance.ShowGenericPopupNext(title, body, okCallback, cancelCallback, okButtonText, cancelButtonText);
		m_popup.DismissPopup ();
	}
}
