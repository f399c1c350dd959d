/*
 * Decides whether three teamplay features count as unlocked and, after a level, shows at most one
 * tutorial popup, in a fixed order: daily challenge, then daily challenge moves, then the teamplay
 * hub. A feature counts as unlocked once its tutorial flag in save data is set, and each popup's
 * shown callback sets that flag. The coroutine waits for the popup to be dismissed, then saves
 * with server sync. A settings switch unlocks everything.
 */
using System.Collections;

using UnityEngine;
using ZalviZo;

public class TeamplayUnlockHandler : Singleton<TeamplayUnlockHandler>
{
    public enum Feature {
        DailyChallenge,
        DailyChallengeMoves,
        TeamplayHub,
    }

    [SerializeField]
    GameObject m_dailyChallengeTutorialPopup;

    [SerializeField]
    GameObject m_dcMoveTutorialPopup;

    [SerializeField]
    GameObject m_teamplayTutorialPopup;

    /// <summary>
    /// Returns true for every feature when the unlock-all setting is on. Otherwise each feature
    /// maps to its tutorial flag, and any other value gives false.
    /// </summary>
    public bool HasUnlockedFeature(Feature f) {
        if (Singleton<SaveData>.Instance.SettingsModel.UnlockAllMultiplayerFeatures) {
            return true;
        }

        switch (f) {
        case Feature.DailyChallenge:
            return Singleton<SaveData>.Instance.TutorialProgressModel.HasShownDailyChallengeTutorial;
        case Feature.DailyChallengeMoves:
            return Singleton<SaveData>.Instance.TutorialProgressModel.HasShownMultiplayerMoveTutorial;
        case Feature.TeamplayHub:
            return Singleton<SaveData>.Instance.TutorialProgressModel.HasShownTeamplayTutorial;
        default:
            return false;
        }
    }

    /// <summary>
    /// Runs as a coroutine, so the caller must start it or yield on it. Only one branch of the
    /// if/else chain runs per call, so a later tutorial waits until every earlier feature is
    /// unlocked.
    /// </summary>
    public IEnumerator TryShowTeamPlayTutorial(LevelReference levelJustPlayed) {
        if (!Singleton<BuildConfig>.Instance.GetIsTeamplayEnabled()) {
         yield break;   
        }

        if (!HasUnlockedFeature(Feature.DailyChallenge)) {
            // The +1 lets the tutorial appear one level early: with UnlockDailyChallengeAtLevel
            // 10, CurrentLevel 9 gives 10 >= 10.
            if (Singleton<SaveData>.Instance.StatusModel.CurrentLevel + 1 >= Configuration.Current.MiscData.UnlockDailyChallengeAtLevel) {

                bool finishedDisplayingTutorial = false;

                UIPopupData data = new UIPopupData();
                // The flag is set when the popup appears, not when it is dismissed.
                data.PopupShownCallback = (popup) => {
                    Singleton<SaveData>.Instance.TutorialProgressModel.HasShownDailyChallengeTutorial = true;
                };

                data.PopupDismissedCallback = (popup) => {
                    finishedDisplayingTutorial = true;
                };

                Singleton<UIPopupManager>.Instance.DisplayPopup(m_dailyChallengeTutorialPopup, data);
                // Waits one frame at a time until the dismiss callback fires. If the popup is
                // never dismissed, the save below is never reached.
                while (!finishedDisplayingTutorial) {
                    yield return null;
                } 

                Singleton<SaveData>.Instance.SaveModels(SaveData.SaveType.SyncUpToServer);
            }
        }
        else if (!HasUnlockedFeature(Feature.DailyChallengeMoves)) {
            // Only shows after a level for which GetShouldTrack returns false.
            if (!levelJustPlayed.GetShouldTrack()) {
                
                    bool finishedDisplayingTutorial = false;

                    UIPopupData data = new UIPopupData();
                    data.PopupShownCallback = (popup) => {
                    Singleton<SaveData>.Instance.TutorialProgressModel.HasShownMultiplayerMoveTutorial = true;
                    };

                    data.PopupDismissedCallback = (popup) => {
                        finishedDisplayingTutorial = true;
                    };

                    Singleton<UIPopupManager>.Instance.DisplayPopup(m_dcMoveTutorialPopup, data);
                    while (!finishedDisplayingTutorial) {
                        yield return null;
                    } 

                Singleton<SaveData>.Instance.SaveModels(SaveData.SaveType.SyncUpToServer);
            }
        }
        else if (!HasUnlockedFeature(Feature.TeamplayHub) &&
                Singleton<RemoteData>.Instance.Model != null &&
                Singleton<RemoteData>.Instance.Model.HasAcceptedMultiplayerMove) {

            // Only reached when the remote model exists and reports HasAcceptedMultiplayerMove.
            bool finishedDisplayingTutorial = false;

            UIPopupData data = new UIPopupData();
                data.PopupShownCallback = (popup) => {
                Singleton<SaveData>.Instance.TutorialProgressModel.HasShownTeamplayTutorial = true;
                };

                data.PopupDismissedCallback = (popup) => {
                    finishedDisplayingTutorial = true;
                };

                Singleton<UIPopupManager>.Instance.DisplayPopup(m_teamplayTutorialPopup, data);
                while (!finishedDisplayingTutorial) {
                    yield return null;
                } 

                Singleton<SaveData>.Instance.SaveModels(SaveData.SaveType.SyncUpToServer);
        }
    }
}
