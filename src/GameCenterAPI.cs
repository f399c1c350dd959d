/*
 * Keeps local achievement progress and the platform's Social achievements in step. Initialise
 * authenticates the user. On success a coroutine waits for save data and the achievements model,
 * then loads remote progress. The load callback stores the remote list, marks the API initialised
 * and compares each local achievement that has an iTunes id. The side that is ahead wins: local
 * progress is reported upward, or AchievementsAPI is told to adopt the remote value.
 * m_isSynchronising blocks a new load from starting while one is in progress.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections;
using System.Collections.Generic;
using System;
using ZalviZo;

public class GameCenterAPI : Singleton<GameCenterAPI>
{
    public GameCenterAPI ()
    {
    }
    
    /// <summary>
    /// Called by the Game Controller. Performs the initial setup.
    /// </summary>
    public void Initialise()
    {
        // Authenticate and register a callback
        // This call needs to be made before we can proceed to other calls in the Social API        
        Social.localUser.Authenticate((success) =>
        {
            if(success)
            {
                StartCoroutine(WaitForDependenciesToInitialiseThenSynchronise());
            }
        });
    }

    /// <summary>
    /// Polls once per frame until both the save data and the achievements model report initialised,
    /// because the comparison reads the model.
    /// </summary>
    IEnumerator WaitForDependenciesToInitialiseThenSynchronise()
    {
        while(!Singleton<SaveData>.Instance.Initialised)
        {
            yield return null;
        }
        while(!Singleton<SaveData>.Instance.AchievementsModel.Initialised)
        {
            yield return null;
        }
        SynchroniseAchievements();
    }
    
    void SynchroniseAchievements()
    {
        // The flag is set before the asynchronous load and cleared only at the end of the
        // comparison.
        m_isSynchronising = true;
        Social.LoadAchievements(HandleGameCenterProgressLoaded);
    }

    void HandleGameCenterProgressLoaded(IAchievement[] achievementsShowingProgressInGameCenter)
    {
        // The remote list is replaced, not merged, on each load.
        m_achievementsShowingProgressInGameCenter.Clear();
        foreach(IAchievement achievement in achievementsShowingProgressInGameCenter)
        {
            m_achievementsShowingProgressInGameCenter.Add(achievement);
        }

        m_initialised = true;
        CompareLocalAndRemoteAchievements();
    }
    
    public void TrySynchroniseAchievements()
    {
        // No sync starts before the first successful load, or while another sync is running.
        if(m_initialised && !m_isSynchronising)
        {
            SynchroniseAchievements();
        }
    }

    private void CompareLocalAndRemoteAchievements()
    {
        foreach(AchievementInstance localAchievementInstance in Singleton<SaveData>.Instance.AchievementsModel.AchievementsById.Values)
        {
            string iTunesId = localAchievementInstance.GetITunesId();
            if(!string.IsNullOrEmpty(iTunesId))
            {
                double localProgressRounded = GetRoundedProgressForLocalAchievement(localAchievementInstance);

                // An achievement that has no remote entry counts as 0 percent remotely.
                double remoteProgress = 0;
                foreach(IAchievement gameCenterAchievementProgress in m_achievementsShowingProgressInGameCenter)
                {
                    if(gameCenterAchievementProgress.id == iTunesId)
                    {
                        remoteProgress = gameCenterAchievementProgress.percentCompleted;
                        break;
                    }
                }
                
                // When the values are equal, or both are 0, neither side changes.
                if(localProgressRounded > 0 && localProgressRounded > remoteProgress)
                {
                    // If we're in a better place on the device as compared to online, send the update online
                    ReportAchievementProgress(iTunesId, localProgressRounded);
                }
                else if(remoteProgress > 0 && remoteProgress > localProgressRounded)
                {
                    // If online is in a better place, set the local achievements to that state
                    Singleton<AchievementsAPI>.Instance.UpdateLocalProgressToReflectRemoteProgress(localAchievementInstance, remoteProgress); 
                }
            }
        }
        m_isSynchronising = false;
    }

    private void ReportAchievementProgress(string iTunesId, double roundedPercentageComplete)
    {
        if(m_initialised && !string.IsNullOrEmpty(iTunesId))
        {
            // The report is sent without a completion callback.
            Social.ReportProgress(iTunesId, roundedPercentageComplete, null);
        }        
    }

    public void ShowGameCenterAchievements()
    {
        Social.ShowAchievementsUI();
    }
    
    public bool GetIsInitialised()
    {
        return m_initialised;
    }
    
    private double GetRoundedProgressForLocalAchievement(AchievementInstance achievementInstance)
    {
        double convertedProgress = 0;
        if(achievementInstance.IsComplete)
        {
            convertedProgress = 100;
        }
        else
        {
            // An incomplete achievement is capped at 99, so only a completed one reports 100; for
            // example, 99.6 rounds to 100 and is cut back to 99.
            convertedProgress = Math.Min(99, Math.Max(0, Mathf.RoundToInt(achievementInstance.GetPercentageComplete())));
        }
        
        return convertedProgress;
    }

    private bool m_initialised;
    private bool m_isSynchronising;
    List<IAchievement> m_achievementsShowingProgressInGameCenter = new List<IAchievement>();
}
