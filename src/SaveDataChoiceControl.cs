/*
 * Lets the player tick either the device save or the remote save on a popup, showing each side's
 * level and currency through two displayers, and dismisses the popup when accept is pressed.
 * Ticking one side clears the other, and clicking a side that is already ticked clears both and
 * hides accept, so accept can only be pressed with one side chosen.
 */
using UnityEngine;
using ZalviZo;

/// <summary>
/// Script which can be used by a popup to let the player choose between local or remote save data.
/// </summary>
public class SaveDataChoiceControl : MonoBehaviour
{
	[SerializeField]
	private UIPopUp m_popup;

	[SerializeField]
	private tk2dUIItem m_localUiItem;

	[SerializeField]
	private tk2dUIItem m_remoteUiItem;

	[SerializeField]
	private tk2dUIItem m_acceptButtonUiItem;

	[SerializeField]
	private GameObject m_deviceTickSprite;

	[SerializeField]
	private GameObject m_remoteTickSprite;

	[SerializeField]
	private GameObject m_acceptButton;

	[SerializeField]
	private SaveDataDisplayer m_localDataDisplay;

	[SerializeField]
	private SaveDataDisplayer m_remoteDataDisplay;

	/// <summary>
	/// Set only when a side is ticked. Clearing a tick keeps the last choice, and the value is
	/// false before any choice is made.
	/// </summary>
	public bool UseRemoteData
	{
		get;
		private set;
	}

	void Start()
	{
		// Both ticks and the accept button start hidden, so the player has to make a choice before
		// accepting.
		m_deviceTickSprite.SetActive(false);
		m_remoteTickSprite.SetActive(false);
		m_acceptButton.SetActive(false);

		m_acceptButtonUiItem.OnClick += AcceptData;
		m_localUiItem.OnClick += ChooseLocalData;
		m_remoteUiItem.OnClick += ChooseRemoteData;
	}


	private void ChooseLocalData()
	{
		if (m_deviceTickSprite.activeSelf)
		{
			m_deviceTickSprite.SetActive(false);
			m_remoteTickSprite.SetActive(false);

			m_acceptButton.SetActive(false);
		}
		else
		{
			m_deviceTickSprite.SetActive(true);
			m_remoteTickSprite.SetActive(false);

			m_acceptButton.SetActive(true);

			this.UseRemoteData = false;
		}
	}


	private void ChooseRemoteData()
	{
		if (m_remoteTickSprite.activeSelf)
		{
			m_deviceTickSprite.SetActive(false);
			m_remoteTickSprite.SetActive(false);

			m_acceptButton.SetActive(false);
		}
		else
		{
			m_deviceTickSprite.SetActive(false);
			m_remoteTickSprite.SetActive(true);

			m_acceptButton.SetActive(true);

			this.UseRemoteData = true;
		}
	}


	private void AcceptData()
	{
		m_popup.DismissPopup();
	}


	public void SetLocalData(PlayerProgressModel progressModel, PlayerStatusModel statusModel, PlayerBoostModel boostModel)
	{
		m_localDataDisplay.SetUp(progressModel, statusModel);
	}


	public void SetRemoteData(PlayerProgressModel progressModel, PlayerStatusModel statusModel, PlayerBoostModel boostModel)
	{
		m_remoteDataDisplay.SetUp(progressModel, statusModel);
	}
}
