/*
 * Shows how many moves are banked. The one-move text is used only for exactly 1 and the many-moves
 * text for any other count, including 0; the chosen text's {0} takes the count.
 */
using UnityEngine;

public class TeamMoveNotificationDisplayController : MonoBehaviour {

	[SerializeField]
	private tk2dTextMesh m_notificationText;

	[NamedText]
	[SerializeField]
	private string m_notificationNamedTextKey_oneMove;

    [SerializeField][NamedText]
    private string m_notificationNamedTextKey_manyMoves;

	void Start () {
		int numberOfMoves = ZalviZo.Singleton<FindTeamMoveHandler>.Instance.GetNumberOfMovesBanked();

		string key = string.Empty;
		if(numberOfMoves == 1){
			key = ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate(m_notificationNamedTextKey_oneMove);
		} else {
			key = ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate(m_notificationNamedTextKey_manyMoves);
		}

		m_notificationText.text = string.Format(key, numberOfMoves);
	}
}
