/*
 * Activates only the objects whose rule matches the given rule data's rule selection and
 * deactivates the rest.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GameModeDisplay : MonoBehaviour {

	private GameRules.RuleData m_ruleData;

	[SerializeField]
	private List<RuleTransform> m_ruleTransforms;

	[Serializable]
	public class RuleTransform
	{
		[SerializeField]
		public GameRules.RuleSelection m_rule;
		[SerializeField]
		public GameObject m_gameObject;
	}

	public void Initialise(GameRules.RuleData ruleData)
	{
		foreach(var ruleTransform in m_ruleTransforms)
		{
			// Every entry with a matching rule is shown. If no entry matches, every listed object
			// is hidden.
			ruleTransform.m_gameObject.SetActive(ruleTransform.m_rule == ruleData.m_ruleSelection);
		}
	}

}
