/*
 * Shown when a round ends early. The title is chosen by cause: an exploded bomb is checked first,
 * then no valid moves; otherwise the prefab's own title stays. OK shows the level-lost popup,
 * marks the current hint as seen and dismisses this popup.
 */
using ZalviZo;

using UnityEngine;

/// <summary>
/// Contains initialisation for the no valid moves popup. Is found on a prefab in the world.
/// </summary>
public class NoValidMovesPopup : MonoBehaviour
{
	#region Editor Fields
	[SerializeField]
	private tk2dTextMesh m_titleText;

	[SerializeField]
	private tk2dUIItem m_okButton;
	#endregion
	#region Initialisation

	private void Start()
	{
		LevelSessionData level = Singleton<SessionData>.Instance.GetCurrentLevelSessionData();
		if (level.GetDidRoundEndBecauseBombExploded())
		{
			m_titleText.text = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate("bomb_exploded_popup_title");
		}
		else if (level.GetDidRoundEndBecauseNoValidMoves())
		{
			m_titleText.text = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate("no_valid_moves_popup_title");
		}

		m_okButton.OnClick += HandleClick;
	}
	#endregion
	#region Event Handling

	private void HandleClick()
	{
		// The level-lost popup is requested before the current popup is dismissed.
		Singleton<GameFlowCoordinator>.Instance.ShowLevelLostPopup();
		Singleton<PostGameHintProvider>.Instance.MarkCurrentHintAsSeen();
		Singleton<UIPopupManager>.Instance.DismissCurrentPopup();
	}

	private void OnDestroy()
	{
		m_okButton.OnClick -= HandleClick;
	}
	#endregion
}
