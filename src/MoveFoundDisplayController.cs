/*
 * Animates tomorrow's move total rising by the banked moves found. Start records tomorrow's total
 * and the banked count, starts a SmartCounter at the old total and shows "+ N".
 * StartAnimationSequence shows the found-moves object and, once it has activated, counts up to the
 * sum.
 */
using UnityEngine;
using ZalviZo;

public class MoveFoundDisplayController : SmartCounterFetch {

	[SerializeField]
	private GameObject m_movesFoundGameObject;

	[SerializeField]
	private tk2dTextMesh m_currentMoveTextMesh;

	[SerializeField]
	private tk2dTextMesh m_numberOfMovesFoundTextMesh;

	[SerializeField]
	private SmartCounterDisplay m_smartCounterDisplay;

	[NamedText]
	[SerializeField]
	private string m_currentMoveText;

	//SmartCounter
	private SmartCounter m_smartCounter;

	//Members
	private int m_oldNumMoves;
	private int m_numMovesFound;

	void Start () {
		m_oldNumMoves = ZalviZo.Singleton<DailyChallengeManager>.Instance.GetTomorrowsTotalMoveCount();
		m_numMovesFound = ZalviZo.Singleton<FindTeamMoveHandler>.Instance.GetNumberOfMovesBanked();

		m_smartCounter = new SmartCounter (m_oldNumMoves);
			
		//Prepare
		m_movesFoundGameObject.SetActive (false);

		string s = ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate(m_currentMoveText);
		m_smartCounterDisplay.SetDisplayFormat (s);
		m_currentMoveTextMesh.text = string.Format(s, m_oldNumMoves);
		m_numberOfMovesFoundTextMesh.text = "+ " + m_numMovesFound;
	}

	public void StartAnimationSequence() {
		m_movesFoundGameObject.CustomActivate(true, null, () => {
			//Start the Smart Counter
			m_smartCounter.Set(m_oldNumMoves + m_numMovesFound, m_numMovesFound,
				false, null, BoardEffects.EffectColor.Green);
		});
	}

	//SmartCounterFetch
	public override bool ReadyToFetch() {
		// Returns false until Start has built the counter.
		return (m_smartCounter != null);
	}
	
	public override SmartCounter[] GetSmartCounters() {
		return new SmartCounter[] { m_smartCounter };
	}
}
