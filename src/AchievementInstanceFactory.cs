/// <summary>
/// Maps an AchievementDefinition's type to a new AchievementInstance subclass, with one subclass
/// for each handled AchievementTypes case. It does not attach the definition;
/// AchievementsAPI.SetUpFromJson sets it afterwards.
/// </summary>
public static class AchievementInstanceFactory
{
	// ---------------------------------------------------------------------------
	public static AchievementInstance CreateNewAchievementFromDefinition(AchievementDefinition definition)
	{
		AchievementInstance result = null;

		switch(definition.m_achievementType)
		{
			case AchievementTypes.LevelsCompleted:
			{
				result = new LevelsCompletedAchievement();
				break;
			}
			case AchievementTypes.Score:
			{
				result = new ScoreAchievement();
				break;
			}
			case AchievementTypes.Dig:
			{
				result = new DigAchievement();
				break;
			}
			case AchievementTypes.ClearPieces:
			{
				result = new ClearPiecesAchievement();
				break;
			}
			case AchievementTypes.BombsDefused:
			{
				result = new BombsDefusedAchievement();
				break;
			}
			case AchievementTypes.MatchSpecialPieces:
			{
				result = new MatchSpecialPiecesAchievement();
				break;
			}
			case AchievementTypes.ClearSpaces:
			{
				result = new ClearSpacesAchievement();
				break;
			}
			case AchievementTypes.UseBoosts:
			{
				result = new UseBoostsAchievement();
				break;
			}
			case AchievementTypes.UseContinues:
			{
				result = new UseContinuesAchievement();
				break;
			}
			case AchievementTypes.PiecesOfSameTypeOnBoard:
			{
				result = new PiecesOfSameTypeOnBoardAchievement();
				break;
			}
			case AchievementTypes.PlayAtTime:
			{
				result = new PlayAtTimeAchievement();
				break;
			}
			case AchievementTypes.PlayAtMoonPhase:
			{
				result = new PlayAtMoonPhaseAchievement();
				break;
			}
			case AchievementTypes.PlayOnDayOfWeek:
			{
				// PlayOnDayOfWeek maps to WinLevelsOnDayOfWeek, the only case whose class name
				// does not follow its enum member.
				result = new WinLevelsOnDayOfWeek(); 
				break;
			}
			// Unknown types yield null, and SetUpFromJson skips such definitions, so they never
			// become instances.
			default :
			{
				result = null;
				break;
			}
		}

		return result;
	}
}
