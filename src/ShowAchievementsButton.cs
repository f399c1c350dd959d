/*
 * Drives the achievements button and its unclaimed-reward badge. The button's collider stays off,
 * and its click is not handled, until both the achievements API and save data report initialised.
 * After that, the badge count is refreshed on enable and whenever any popup is dismissed, and a
 * click logs analytics and opens the achievements popup.
 */
using UnityEngine;
using ZalviZo;

public class ShowAchievementsButton : MonoBehaviour 
{
	[SerializeField]
	private tk2dUIItem m_uiItem;

	[SerializeField]
	private GameObject m_achievementsPopupPrefab;

	[SerializeField]
	private GameObject m_toaster;

	[SerializeField]
	private tk2dTextMesh m_toasterNumber;

	private bool m_initialised;

	/// <summary>
	/// Tracks whether the badge is active, so CustomActivate(true) is called only when the badge
	/// goes from hidden to shown, not on every refresh.
	/// </summary>
	private bool m_toasterShowing;

	void Awake()
	{
		m_uiItem.GetComponent<Collider>().enabled = false;
	}


	void Start()
	{
		Singleton<UIPopupManager>.Instance.PopupWasDismissed += Refresh;
	}


	void OnDestroy()
	{
		if (Singleton<UIPopupManager>.Instance != null)
		{
			Singleton<UIPopupManager>.Instance.PopupWasDismissed -= Refresh;
		}
		m_uiItem.OnClick -= HandleClick;
	}


	void OnEnable()
	{
		m_toasterShowing = false;
		if (m_initialised)
		{
			Refresh(null);
		}
	}


	void Update()
	{
		if (!m_initialised)
		{
			if (Singleton<AchievementsAPI>.Instance.Initialised
					&& Singleton<SaveData>.Instance.Initialised)
			{
				m_initialised = true;
				// Because we start with the collider disabled.
				m_uiItem.GetComponent<Collider>().enabled = true;

				m_uiItem.OnClick += HandleClick;

				Refresh(null);
			}
		}
	}

	private void Refresh(UIPopUp popup)
	{
		if(m_initialised)
		{
			int num = Singleton<SaveData>.Instance.AchievementsModel.NumUnclaimedRewards();
			if (num == 0)
			{
				m_toasterShowing = false;
				m_toaster.CustomActivate(false);
			}
			else
			{
				if (!m_toasterShowing)
				{
					m_toaster.CustomActivate(true);
				}
				m_toasterShowing = true;
				m_toasterNumber.text = num.ToString(); 
			}
		}
	}

	private void HandleClick()
	{
		ZalviZo.Singleton<AmplitudeAnalytics>.Instance.OpenAchievements();
		Singleton<UIPopupManager>.Instance.DisplayPopup(m_achievementsPopupPrefab);
	}
}
