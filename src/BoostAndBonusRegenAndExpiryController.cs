/*
 * Keeps boost cooldowns, free continues and timed bonuses up to date while the game runs, and
 * schedules local notifications when the app is paused. Update does nothing until save data and
 * configuration are both initialised. From then on, each frame restarts and completes cooldowns
 * for the swap and remove-piece boosts and for free continues, and removes expired timed bonuses,
 * all by writing to the player's boost model. Boost regen times hold the moment a cooldown
 * started, while the free continue regen time holds the moment a continue is due.
 */
using UnityEngine;
using ZalviZo;
using System.Collections.Generic;

public class BoostAndBonusRegenAndExpiryController : MonoBehaviour
{
    [SerializeField]
    [NamedText]
    private string m_notificationTitle;

    [SerializeField]
    [NamedText]
    private string m_notificationBody;

    [SerializeField]
    [NamedText]
    private string m_livesNotificationTitle;

    [SerializeField]
    [NamedText]
    private string m_livesNotificationBody;

    /// <summary>
    /// Set once save data and configuration are both initialised; pause handling and per-frame
    /// updates wait for it.
    /// </summary>
    bool m_initialised = false;

    List<TimedBonusTypes> m_timedBonusesToRemove = new List<TimedBonusTypes>();

    void OnApplicationPause(bool pause)
    {
        if (pause && m_initialised && SaveData.Instance.Initialised)
        {
            PlayerBoostModel boostModel = SaveData.Instance.BoostModel;
            if (boostModel != null)
            {
                bool shouldScheduleNotification = false;
                System.DateTime notificationTime = System.DateTime.MinValue;

                // sometimes the notification appears as soon as the user closes the app
                // this is not a customer experience we want to promote, so we're explicitly adding a few minutes before firing the notification

                // boosts
                if (boostModel.GetHasPurchasedPermanentUpgrade(PermanentUpgradeTypes.reduceCooldownRemovePiece.ToString()))
                {
                    if (boostModel.RemovePieceBoostRegenTime.HasValue)
                    {
                        // The boost notification time is the cooldown start plus its hours, and
                        // only times more than a minute ahead are used. Example: a start at 10:00
                        // with a 4-hour cooldown gives 14:00.
                        var hoursToCoolDown = SaveData.Instance.BoostModel.GetHoursToCoolDown(BoostType.RemovePiece);
                        var notificationToAdd = boostModel.RemovePieceBoostRegenTime.Value.AddHours(hoursToCoolDown);
                        if (notificationToAdd > System.DateTime.UtcNow + System.TimeSpan.FromMinutes(1))
                        {
                            shouldScheduleNotification = true;
                            notificationTime = notificationToAdd;
                        }
                    }
                }
                if (boostModel.GetHasPurchasedPermanentUpgrade(PermanentUpgradeTypes.reduceCooldownSwapPieces.ToString()))
                {
                    if (boostModel.SwapPiecesBoostRegenTime.HasValue)
                    {
                        var hoursToCoolDown = SaveData.Instance.BoostModel.GetHoursToCoolDown(BoostType.SwapPieces);
                        var notificationToAdd = boostModel.SwapPiecesBoostRegenTime.Value.AddHours(hoursToCoolDown);
                        if (notificationToAdd > System.DateTime.UtcNow + System.TimeSpan.FromMinutes(1))
                        {
                            shouldScheduleNotification = true;
                            // notificationTime starts at DateTime.MinValue, so this keeps the
                            // later of the two boost times, and one notification covers both
                            // boosts being ready.
                            notificationTime = (notificationToAdd > notificationTime) ? notificationToAdd : notificationTime;
                        }
                    }
                }
                if (shouldScheduleNotification)
                {
                    LocalNotificationScheduler.Instance.ScheduleNotification(notificationTime, 
                        LanguageProvider.Instance.GetNamedTextImmediate(m_notificationTitle), 
                        LanguageProvider.Instance.GetNamedTextImmediate(m_notificationBody));
                }

                // continues
                if (boostModel.GetHasPurchasedPermanentUpgrade(PermanentUpgradeTypes.earnFreeContinues.ToString()))
                {
                    // Scheduled only when no free continues remain; this regen time is already the
                    // due time, so no cooldown is added.
                    if (boostModel.FreeContinueRegenTime.HasValue && boostModel.FreeContinues == 0)
                    {
                        if (boostModel.FreeContinueRegenTime.Value > System.DateTime.UtcNow + System.TimeSpan.FromMinutes(1))
                        {
                            // schedule notification about regen lives again
                            LocalNotificationScheduler.Instance.ScheduleNotification(
                                boostModel.FreeContinueRegenTime.Value,
                                LanguageProvider.Instance.GetNamedTextImmediate(m_livesNotificationTitle), 
                                LanguageProvider.Instance.GetNamedTextImmediate(m_livesNotificationBody));
                        }
                    }
                }
            }
        }
    }

    void Update()
    {
        if (m_initialised)
        {
            PlayerBoostModel boostModel = SaveData.Instance.BoostModel;

            // reduced cooldown booster packs
            RegenerateSwapPiecesBoosts(boostModel);
            RegenerateRemovePieceBoosts(boostModel);

            // reduced cooldown free continues
            RegenerateFreeContinues(boostModel);

            // check timed bonus expiry times
            CheckTimedBonusExpiryTimes(boostModel);
        }
        else if (SaveData.Instance.Initialised && Configuration.Instance.Initialised)
        {
            // The frame that sets the flag does no regeneration; the work starts on the next
            // frame.
            m_initialised = true;
        }
    }

    private void RegenerateSwapPiecesBoosts(PlayerBoostModel boostModel)
    {
        if (!boostModel.SwapPieceBoostWasRecharged)
        {
            // A new cooldown starts only when no recharged boost is already flagged and the
            // upgrade has been bought; the start time is saved with a server sync.
            if (!boostModel.SwapPiecesBoostRegenTime.HasValue && SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade(PermanentUpgradeTypes.reduceCooldownSwapPieces.ToString()))
            {
                boostModel.SwapPiecesBoostRegenTime = System.DateTime.UtcNow;
                SaveData.Instance.SaveModels(SaveData.SaveType.SyncUpToServer);
            }
        }
        if (boostModel.SwapPiecesBoostRegenTime.HasValue)
        {
            var hoursToCoolDown = SaveData.Instance.BoostModel.GetHoursToCoolDown(BoostType.SwapPieces);
            var regenerationTime = boostModel.SwapPiecesBoostRegenTime.Value.AddHours(hoursToCoolDown);
            // Once start plus cooldown hours has passed, the boost is flagged recharged and the
            // timer is cleared, and the branch above will not start a new timer while that flag
            // stays set.
            if (regenerationTime < System.DateTime.UtcNow)
            {
                boostModel.SwapPieceBoostWasRecharged = true;
                boostModel.SwapPiecesBoostRegenTime = null;
            }
        }
    }

    private void RegenerateRemovePieceBoosts(PlayerBoostModel boostModel)
    {
        if (!boostModel.RemovePieceBoostWasRecharged)
        {
            // Same cycle as the swap boost, with its own flag, timer and cooldown.
            if (!boostModel.RemovePieceBoostRegenTime.HasValue && SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade(PermanentUpgradeTypes.reduceCooldownRemovePiece.ToString()))
            {
                boostModel.RemovePieceBoostRegenTime = System.DateTime.UtcNow;
                SaveData.Instance.SaveModels(SaveData.SaveType.SyncUpToServer);
            }
        }
        if (boostModel.RemovePieceBoostRegenTime.HasValue)
        {
            var hoursToCoolDown = SaveData.Instance.BoostModel.GetHoursToCoolDown(BoostType.RemovePiece);
            var regenerationTime = boostModel.RemovePieceBoostRegenTime.Value.AddHours(hoursToCoolDown);
            if (regenerationTime < System.DateTime.UtcNow)
            {
                boostModel.RemovePieceBoostWasRecharged = true;
                boostModel.RemovePieceBoostRegenTime = null;
            }
        }
    }

    private void RegenerateFreeContinues(PlayerBoostModel boostModel)
    {
        if (boostModel.GetHasPurchasedPermanentUpgrade(PermanentUpgradeTypes.earnFreeContinues.ToString()))
        {
            if (boostModel.FreeContinues <= 0)
            {
                if (!boostModel.FreeContinueRegenTime.HasValue)
                {
                    int hoursToRegen = Configuration.Current.MiscData.PermanentUpgradeFreeContinuesCooldownInHours;
                    // Stores the due time, not the start. Example: with zero continues and a
                    // 24-hour cooldown, a continue is due 24 hours from now.
                    boostModel.FreeContinueRegenTime = System.DateTime.UtcNow.AddHours(hoursToRegen);
                }
            }
            if (boostModel.FreeContinueRegenTime.HasValue)
            {
                // After the due time the count goes from 0 to 1, and on the next frame this branch
                // clears the timer, so each cycle grants one continue.
                if (boostModel.FreeContinues > 0)
                {
                    boostModel.FreeContinueRegenTime = null;
                }
                else
                {
                    if (boostModel.FreeContinueRegenTime.Value <= System.DateTime.UtcNow)
                    {
                        boostModel.FreeContinues++;
                    }
                }
            }
        }
    }

    private void CheckTimedBonusExpiryTimes(PlayerBoostModel boostModel)
    {
        // The list is a reused field, emptied each frame before expired keys are collected.
        m_timedBonusesToRemove.Clear();

        if (boostModel.TimedBonusExpiryTimes != null)
        {
            foreach (var element in boostModel.TimedBonusExpiryTimes)
            {
                if (element.Value <= System.DateTime.UtcNow)
                {
                    m_timedBonusesToRemove.Add(element.Key);
                }
            }

            // Expired keys are removed in a second pass, so RemoveTimedBonus is not called while
            // TimedBonusExpiryTimes is being enumerated.
            foreach (var timedBonus in m_timedBonusesToRemove)
            {
                boostModel.RemoveTimedBonus(timedBonus);
            }
        }
    }
}
