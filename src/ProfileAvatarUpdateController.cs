/*
 * On click, queues this popup's own prefab and then the avatar selector at the front of the popup
 * manager's queue, then dismisses the current popup.
 */
using ZalviZo;
using UnityEngine;

public class ProfileAvatarUpdateController : MonoBehaviour
{
	[SerializeField]
	private UIPopUp m_popup;
	[SerializeField]
	private tk2dUIItem m_uiItem;
	[SerializeField]
	private tk2dSprite m_sprite;
	[SerializeField]
	private GameObject m_spriteSelectorPopup;
	
	private void Start()
	{
		m_uiItem.OnClick += HandleOnClick;
	}
	
	private void HandleOnClick()
	{
		Singleton<UIPopupManager>.Instance.AddPopupToFrontOfQueue(m_popup.Data.Prefab);
		Singleton<UIPopupManager>.Instance.AddPopupToFrontOfQueue(m_spriteSelectorPopup);
		m_popup.DismissPopup();
	}
}
