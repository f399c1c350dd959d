/*
 * Team-play gather rules: each harvest that appears in the gather target's list adds one to a
 * SmartCounter. After a move the level finishes once the move limit is used or every reward tier's
 * target has been reached. FinishLevel ends the multiplayer match, shows the reward popup filled
 * from the gathered total, and runs the follow-up tutorial and popups. Board setup must run first,
 * since it creates the counter and hands it, with the gather target, to the gather details
 * display.
 */
using System.Collections;
using System.Collections.Generic;
using ZalviZo;
using UnityEngine;
using WingroveAudio;
public class GameRuleMultiPlayGather : GameRules
{
    [SerializeField]
    private GameObject m_rewardPopup;

    [SerializeField]
    private GatherTypeDetails m_gatherDetails;

    public SmartCounter TotalGatheredCounter { get; private set;}

    public override void OnBoardSetUpComplete(GameBoard board)
    {
        // Writes today's contributed move count into the rule data's gather target before that
        // target is handed to the display below.
        m_ruleData.m_gatherTarget.m_teamplayMovesGathered = Singleton<DailyChallengeManager>.Instance.GetTodaysMoveCountContributed();
        TotalGatheredCounter = new SmartCounter();
        m_gatherDetails.Setup(m_ruleData.m_gatherTarget, TotalGatheredCounter);
    }

    public override void OnDestroyPiece(ActivePiece pieceType)
    {
    }

    public override bool OnIsland(PieceType pieceType, int count, GameBoardSpace sourceSpace)
    {
        return false;
    }

    public override void OnHarvest(Harvestable harvest, GameBoardSpace gbs, UnityEngine.Transform fromTransform)
    {
        bool inList = false;
        foreach (Harvestable item in m_ruleData.m_gatherTarget.m_gatherTargetREFs)
        {
            // Matched by reference; a harvestable listed twice still adds only one.
            inList |= (item == harvest);
        }
        if (inList)
        {
            TotalGatheredCounter.Set(TotalGatheredCounter.Get() + 1, 1, false, gbs == null ? fromTransform : gbs.transform, harvest is PieceType ? ((PieceType)harvest).m_effectColor : harvest is ComboHarvestable ? ((ComboHarvestable)harvest).GetEffectColor() : BoardEffects.EffectColor.None);
        }
    }

    public override void OnPostMove(GameBoard board)
    {
        bool isAllRewardTiersCollected = true;

        foreach (GameRules.RuleData.GatherTarget.RewardTier tier in m_ruleData.m_gatherTarget.m_rewardTiers)
        {
            // A tier counts as collected once the gathered total reaches its target; with no tiers
            // this stays true.
            isAllRewardTiersCollected &= tier.m_target <= TotalGatheredCounter.Get();
        }

        // Uses GetNumberOfMoves rather than reading the m_numberOfMoves field directly as the
        // other rule classes do.
        bool noMovesLeft = Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetMoveCount() >= m_ruleData.GetNumberOfMoves();
        if (noMovesLeft || isAllRewardTiersCollected)
        {
            StartCoroutine(FinishLevel());
        }
    }

    /// <summary>
    /// Order matters: end the match, show rewards, then the optional tutorial, move search and
    /// daily popup; once they are closed the round ends and the map shows, unless a retry began.
    /// </summary>
    public IEnumerator FinishLevel()
    {
        yield return StartCoroutine(Singleton<GameFlowCoordinator>.Instance.MultiplayerMatchOver());

        AwardReward();

        LevelReference lr = Singleton<SelectedLevel>.Instance.Get();
        yield return StartCoroutine(Singleton<TeamplayUnlockHandler>.Instance.TryShowTeamPlayTutorial(lr));

        // Started without waiting, unlike the coroutine steps around it.
        Singleton<FindTeamMoveHandler>.Instance.TryFindMove();

        yield return StartCoroutine(Singleton<FindTeamMoveHandler>.Instance.TryShowDailyMovePopup());

        // Waits until no popup is showing before deciding where to go.
        while (Singleton<UIPopupManager>.Instance.IsCurrentlyShowingPopup)
        {
            yield return null;
        }
        // A paid retry from the reward popup has started a new round instead.
        if (Singleton<GameFlowCoordinator>.Instance.IsMainPartOfRoundOver())
        {
            Singleton<GameFlowCoordinator>.Instance.BackToAreaMapFromGame(lr);
        }
    }
    
    private void AwardReward()
    {
        UIPopupData popupData = new UIPopupData();
        // Runs when the popup appears, so the display gets the gathered total as of that moment.
        popupData.PopupShownCallback = delegate(UIPopUp popup)
        {
            popup.GetComponent<TeamplayRewardDisplayController>().SetGatherTarget(m_ruleData.m_gatherTarget, TotalGatheredCounter.Get());
        };
        
        UIPopupManager popupManager = Singleton<UIPopupManager>.Instance;
        popupManager.DisplayPopup(m_rewardPopup, popupData);
    }


    public override void Reset()
    {
        // Replaced with a fresh counter; OnBoardSetUpComplete creates another one and hands it to
        // the display.
        TotalGatheredCounter = new SmartCounter();
    }
}
