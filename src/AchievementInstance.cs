/*
 * Serves as the shared base for achievements that track a score against a target taken from an
 * AchievementDefinition. SetAchievementDefinition must come first, since nearly every other member
 * reads the definition. UpdateStateAfterSaveDataInitialised then sets the lock state and
 * subscribes to AchievementUpdater events chosen by target type. Each event runs
 * UpdateAndCheckProgress. That calls the subclass's UpdateProgress, checks completion, clears
 * non-persistent scores and reports to AchievementsAPI. Completion unsubscribes the handler and
 * notifies AchievementsAPI once.
 */
using System;
using System.Collections.Generic;
using ZalviZo;
using UnityEngine;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public abstract class AchievementInstance
{
    /// <summary>
    /// A new instance starts unlocked and incomplete, with a target of 0 until a definition is
    /// applied.
    /// </summary>
    public AchievementInstance()
    {
        m_progress = new AchievementCondition();
        IsComplete = false;
        HasPlayerClaimedReward = false;
        m_isUnlocked = true;
        m_isRegisteredForEvents = false;
    }
    
    /// <summary>
    /// Copies the target from the definition, replacing any deserialized target. Subclass parsing
    /// runs last so that overrides can read m_achievementDefinition.
    /// </summary>
    public void SetAchievementDefinition(AchievementDefinition definition)
    {
        AchievementId = definition.m_achievementId;
        m_achievementDefinition = definition;
        m_progress.Target = m_achievementDefinition.m_target;

        ParseAdditionalData();
    }
    protected virtual void ParseAdditionalData()
    {
    }
    
    /// <summary>
    /// The lock state is not serialized, so it is rebuilt here from the dependencies once the save
    /// data exists; completed achievements subscribe to nothing.
    /// </summary>
    public void UpdateStateAfterSaveDataInitialised()
    {
        // Let's check if we have unlocked the achievement
        m_isUnlocked = GetAreAllDependedUponAchievementsComplete();
        
        if(!IsComplete)
        {
            RegisterListeners();
        }
    }
    
    protected virtual void ClearProgressIfNotPersistent()
    {
        if(!IsComplete)
        {
            if(m_achievementDefinition.m_targetType == AchievementTargetTypes.InSingleMove ||
                m_achievementDefinition.m_targetType == AchievementTargetTypes.InSingleRound)
            {
                // If the achievement isn't a persistant target, then we should clear the score if we didn't get the progress in a single round
                m_progress.Score = 0;
            }
        }
    }
    
    /// <summary>
    /// Listeners are removed but not added back, and the lock state is left as it was, so a caller
    /// must call RegisterListeners again to resume tracking.
    /// </summary>
    public void Reset()
    {
        DeregisterListeners();

        IsComplete = false;
        m_progress.Score = 0;
        HasPlayerClaimedReward = false;
    }
    
    public void RegisterListeners()
    {
        // Removing first stops a repeated call from subscribing the same handler twice.
        DeregisterListeners();
        RegisterForUpdates();
    }
    /// <summary>
    /// Cumulative shares OnMoveEnd with InSingleMove; any other target type subscribes to nothing
    /// unless a subclass overrides this.
    /// </summary>
    protected virtual void RegisterForUpdates()
    {
        if(m_achievementDefinition.m_targetType == AchievementTargetTypes.InSingleRound)
        {
            Singleton<AchievementUpdater>.Instance.OnRoundEnd += UpdateAndCheckProgress;
        }
        else if(m_achievementDefinition.m_targetType == AchievementTargetTypes.InSingleMove)
        {
            Singleton<AchievementUpdater>.Instance.OnMoveEnd += UpdateAndCheckProgress;
        }
        else if(m_achievementDefinition.m_targetType == AchievementTargetTypes.Cumulative)
        {
            Singleton<AchievementUpdater>.Instance.OnMoveEnd += UpdateAndCheckProgress;
        }
    }
    
    public void DeregisterListeners()
    {
        DeregisterForUpdates();
    }
    protected virtual void DeregisterForUpdates()
    {
        if(m_achievementDefinition.m_targetType == AchievementTargetTypes.InSingleRound)
        {
            Singleton<AchievementUpdater>.Instance.OnRoundEnd -= UpdateAndCheckProgress;
        }
        else if(m_achievementDefinition.m_targetType == AchievementTargetTypes.InSingleMove)
        {
            Singleton<AchievementUpdater>.Instance.OnMoveEnd -= UpdateAndCheckProgress;
        }
        else if(m_achievementDefinition.m_targetType == AchievementTargetTypes.Cumulative)
        {
            Singleton<AchievementUpdater>.Instance.OnMoveEnd -= UpdateAndCheckProgress;
        }
    }

    
    public virtual string GetDescription()
    {
        string description = LanguageProvider.Instance.GetNamedTextImmediate(m_achievementDefinition.m_description);
        // Only the {0} placeholder is filled, with the target in "n0" format; for example, a
        // target of 1500 shows with a group separator, such as 1,500.
        if(description.IndexOf("{0}") != -1)
        {
            return string.Format(description, string.Format("{0:n0}", m_progress.Target));
        }
        else
        {
            return LanguageProvider.Instance.GetNamedTextImmediate(m_achievementDefinition.m_description);
        }
    }

    public void UpdateAndCheckProgress()
    {
        if(m_isUnlocked)
        {
            if(!IsComplete)
            {
                // The percentage is taken before the update so that a progress report is sent only
                // when this event raised it.
                float oldProgressPercentage = GetPercentageComplete();
                UpdateProgress();
                
                CheckCompletionStatus();
                // Clearing runs after the completion check, so a single-move or single-round score
                // is compared with the target before it is reset to 0.
                ClearProgressIfNotPersistent();
                
                // Tell the achievements API that our progress has been updated
                if(!IsComplete && GetPercentageComplete() > oldProgressPercentage)
                {
                    Singleton<AchievementsAPI>.Instance.HandleAchievementProgressUpdated(this);
                }
            }
        }
        else
        {
            // While locked, an event only rechecks the dependencies; what happened during that
            // event is not counted.
            m_isUnlocked = GetAreAllDependedUponAchievementsComplete();
        }
    }
    protected abstract void UpdateProgress();
    
    public void ForceUpdateProgressPercentage(float newProgressPercentage)
    {
        // Converts a percentage back to a score, for example target 50 at 40 percent gives 20, and
        // then runs the normal completion check, which may complete the achievement.
        m_progress.Score = Mathf.Round(m_progress.Target / 100 * newProgressPercentage);
        CheckCompletionStatus();
    }

    protected virtual void CheckCompletionStatus()
    {
        // The early return keeps HandleAchievementComplete to one call per completion, until Reset
        // clears IsComplete.
        if(IsComplete)
        {
            return;
        }
        
        if(m_progress.Score >= m_progress.Target)
        {
            IsComplete = true;
            DeregisterListeners();

            Singleton<AchievementsAPI>.Instance.HandleAchievementComplete(this);
        }
    }
    
    public virtual string GetTitle()
    {
        return LanguageProvider.Instance.GetNamedTextImmediate(m_achievementDefinition.m_title);
    }
    public virtual float GetPercentageComplete()
    {
        if(m_achievementDefinition == null)
        {
            // This returns 0 before SetAchievementDefinition has run, instead of dividing by a
            // target that has not been set.
            return 0;
        }
        return m_progress.GetPercentageComplete();
    }
    public string GetProgressAsString()
    {
        if(m_achievementDefinition.m_targetType == AchievementTargetTypes.Cumulative)
        {
            // Cumulative progress shows as score over target, clamped; for example, a score of 130
            // against 100 shows "100/100".
            return string.Format("{0}/{1}", Mathf.Clamp(m_progress.Score, 0, m_progress.Target), m_progress.Target);
        }
        else
        {
            // Other target types show as "0/1" or "1/1", because the percentage is capped at 100
            // and floored after dividing by 100.
            return string.Format("{0}/{1}", Mathf.FloorToInt(GetPercentageComplete() / 100), 1);
        }
    }
    
    public AchievementDefinition GetAchievementDefinition()
    {
        return m_achievementDefinition;
    }
    
    private bool GetAreAllDependedUponAchievementsComplete()
    {
        // A null dependency list counts as unlocked.
        bool allDependentAchievementsAreComplete = true;
        
        if(m_achievementDefinition.m_dependsOn != null)
        {
            foreach(string dependent in m_achievementDefinition.m_dependsOn)
            {
                // A self-reference is skipped with a warning instead of locking the achievement
                // forever.
                if(dependent == AchievementId)
                {
                    DebugLog.LogWarning("Achievement " + AchievementId + " cannot depend on itself!");
                    continue;
                }
                
                if(Singleton<SaveData>.Instance.AchievementsModel.AchievementsById.ContainsKey(dependent))
                {
                    // The first incomplete dependency settles the result, so the loop stops there.
                    if(!Singleton<SaveData>.Instance.AchievementsModel.GetIsAchievementComplete(dependent))
                    {
                        allDependentAchievementsAreComplete = false;
                        break;
                    }
                }
                else
                {
                    // An unknown id is logged and ignored, so it does not block unlocking.
                    DebugLog.LogWarning("No achievement with id of " + dependent + " exists, so achievement " + AchievementId + " cannot depend on it!");
                }
            }
        }
        
        return allDependentAchievementsAreComplete;
    }
    
    public bool GetIsLocked()
    {
        return !m_isUnlocked;
    }
    public string GetITunesId()
    {
        return m_achievementDefinition.m_iTunesId;
    }


    [JsonProperty]
    public string AchievementId;
    [JsonProperty]
    public bool IsComplete;
    [JsonProperty]
    public bool HasPlayerClaimedReward;
    
    [JsonProperty]
    protected AchievementCondition m_progress;
    /// <summary>
    /// This is not serialized; UpdateStateAfterSaveDataInitialised and locked events recompute it.
    /// </summary>
    protected bool m_isUnlocked;
    protected AchievementDefinition m_achievementDefinition;
    protected Dictionary<string, object> m_additionalData;
    protected bool m_isRegisteredForEvents;
}
