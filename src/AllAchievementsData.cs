/*
 * Asset holding the achievement definition list and an asset selection table. GetAllAchievementIDs
 * copies each definition's ID into a new list, in list order, keeping any duplicates or nulls.
 */
using System.Collections.Generic;
using UnityEngine;

public class AllAchievementsData : ScriptableObject
{
	public List<AchievementDefinition> m_achievements;
	public AssetSelectionTable m_assetSelectionTable;

	// ---------------------------------------------------------------------------
	public List<string> GetAllAchievementIDs()
	{
		List<string> ids = new List<string>();

		foreach(AchievementDefinition achievement in m_achievements)
		{
			ids.Add(achievement.m_achievementId);
		}

		return ids;
	}
}
