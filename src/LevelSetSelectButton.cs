using ZalviZo;
using UnityEngine;

public class LevelSetSelectButton : MonoBehaviour {
	[SerializeField]
	private string m_levelSetToSwitchTo;
	[SerializeField]
	private tk2dUIItem m_uiItem;

	void Start () {
		m_uiItem.OnClick += OnClick;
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
