/*
 * Every frame, formats the localized template for the key with today's total team move count from
 * DailyChallengeManager and writes the result to the text mesh.
 */
using ZalviZo;
using UnityEngine;

public class TotalMovesForBlimpLabel : MonoBehaviour
{
	[SerializeField]
	private tk2dTextMesh m_totalUsableTeamMovesTextMesh;
	[NamedText]
	[SerializeField]
	private string m_totalUsableTeamMovesNamedTextKey = "team_moves_found_total";
	
	private void Update()
	{
		string totalUsableMoves = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_totalUsableTeamMovesNamedTextKey);
		
		m_totalUsableTeamMovesTextMesh.text = string.Format(totalUsableMoves
				, Singleton<DailyChallengeManager>.Instance.GetTodaysTotalMoveCount());
	}
}
