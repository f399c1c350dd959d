/*
 * Chooses the active rule set for the selected level from the GameRules components found under
 * this object.
 */
using UnityEngine;

public class GameRuleSelection : MonoBehaviour
{
	GameRules[] m_rules;
	GameRules m_currentRules;

	// Use this for initialization
	void Start ()
	{
		m_rules = GetComponentsInChildren<GameRules>();
	}
	
	/// <summary>
	/// Needs Start to have filled m_rules first. Every matching child is reset and given the data,
	/// and the last one becomes current; if none match, the previous selection is kept.
	/// </summary>
	public void SetRuleData()
	{
		GameRules.RuleData ruleData = ZalviZo.Singleton<SelectedLevel>.Instance.Get().GetBoard().m_ruleData;

		foreach(GameRules rules in m_rules)
		{
			if (rules.GetRuleType() == ruleData.m_ruleSelection)
			{
				rules.Reset();
				rules.SetRuleData( ruleData );
				m_currentRules = rules;
			}
		}
	}

	public GameRules GetCurrentRules()
	{
		return m_currentRules;
	}

}
