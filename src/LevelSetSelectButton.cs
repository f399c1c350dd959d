using ZalviZo;
using UnityEngine;

public class LevelSetSelectButton : MonoBehaviour {
	[SerializeField]
	private string m_levelSetToSwitchTo;
	[SerializeField]
	private tk2dUIItem m_uiItem;
	[SerializeField]
	private ActiveEvent m_activeEvent;

	void Start () {
		m_uiItem.OnClick += OnClick;
	}

	/// <summary>
	/// The button of an event's level set shows only while the event runs with its data at hand, to
	/// players at its minimum level who are not in a level set already.
	/// </summary>
	void Update () {
		if (m_activeEvent != null) {
			m_uiItem.gameObject.SetActive(m_activeEvent.IsEventRunning() && m_activeEvent.IsAllDataAvailable()
				&& SaveData.Instance.Initialised && SaveData.Instance.StatusModel.CurrentLevel >= m_activeEvent.GetMinLevel()
				&& string.IsNullOrEmpty(SessionData.Instance.GetCurrentAreaSessionData().GetCurrentLevelSet()));
		}
	}

	/// <summary>
	/// The area index is reset to 0 before the scene name is read, so the target level set always
	/// opens at its first area.
	/// </summary>
	private void OnClick() {
		SessionData.Instance.GetCurrentAreaSessionData().SetAreaDefinitionIndex( 0 );
		SessionData.Instance.GetCurrentAreaSessionData().SetCurrentLevelSetName( m_levelSetToSwitchTo );
		GameFlowCoordinator.Instance.SetLoadingAlreadyVisitedArea();

		SceneTransitionManager.Instance.LoadScene( SessionData.Instance.GetCurrentAreaSessionData().GetCurrentlySelectedAreaDefinition().GetSceneName() );
	}
}
