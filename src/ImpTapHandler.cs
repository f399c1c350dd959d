/*
 * UI tap target for one imp, kept over the avatar by TrackWorldToUISpace. When tappable, a click
 * awards the configured currency, lowers the saved tappable count, plays the imp's tap animation
 * and turns tapping off. SetUp must run before SetTappable, which uses the display behaviour.
 */
using ZalviZo;
using UnityEngine;

public class ImpTapHandler : MonoBehaviour
{
	[SerializeField] private GameObject m_tappableHierarchy;
	[SerializeField] private TrackWorldToUISpace m_trackWorldToUISpace;
	[SerializeField] private tk2dUIItem m_uiItem;

	private ImpDisplayBehaviour m_impDisplayBehaviour;
	private ImpSpawnArea m_impSpawnArea;
	private bool m_isTappable;

	public void SetUp(ImpDisplayBehaviour impDisplayBehaviour, ImpSpawnArea spawnArea, GameObject track, Camera[] worldCam, Camera uiCam)
	{
		m_impDisplayBehaviour = impDisplayBehaviour;
		m_impSpawnArea = spawnArea;

		m_trackWorldToUISpace.SetUp(track, worldCam, uiCam);

		m_uiItem.OnClick += OnClick;
	}

	private void OnClick()
	{
		if (m_isTappable)
		{
			var currencyToAward = Configuration.Current.MiscData.TappableImpsRewardCurrency;
			var amount = Configuration.Current.MiscData.TappableImpsRewardAmount;
			CurrencyManager.Instance.AwardCurrency(currencyToAward, amount, transform);
			SaveData.Instance.BoostModel.TappableImps--;
			m_impDisplayBehaviour.PlayTapAnimation();
			
			// Turning tapping off here allows only one award per tappable period.
			SetTappable(false);
		}
	}

	public void SetTappable(bool state)
	{
		m_isTappable = state;
		m_tappableHierarchy.SetActive(state);
		m_impDisplayBehaviour.SetTappableIconVisible(state);
	}

	public ImpSpawnArea GetSpawnArea()
	{
		return m_impSpawnArea;
	}

	private void OnDestroy()
	{
		// Hides the tappable visuals and the imp's icon before the handler goes away.
		if (m_isTappable)
		{
			SetTappable(false);
		}

		m_uiItem.OnClick -= OnClick;
	}
}
