/*
 * One selectable avatar tile. Setup applies its texture and forwards clicks to the supplied
 * handler, passing the tile itself so the caller can track which one is chosen. SetSelected
 * toggles the highlight child.
 */
using UnityEngine;
using System;

public class ProfileAvatarOptionController : MonoBehaviour
{
	[SerializeField]
	private tk2dUIItem m_uiItem;
	[SerializeField]
	private MeshRenderer m_renderer;
	[SerializeField]
	private GameObject m_selectedHierarchy;
	
	private Action<ProfileAvatarOptionController> m_onClickHandler;
	
	public void Setup(Texture2D texture, Action<ProfileAvatarOptionController> onClickHandler)
	{
		m_renderer.material.mainTexture = texture;
		m_onClickHandler = onClickHandler;
		m_uiItem.OnClick += HandleClick;
	}
	
	public void SetSelected(bool selected)
	{
		m_selectedHierarchy.SetActive(selected);
	}
	
	private void Start()
	{
		SetSelected(false);	
	}
	
	private void HandleClick()
	{
		m_onClickHandler(this);	
	}
}
