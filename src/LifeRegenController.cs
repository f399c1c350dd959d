/*
 * Grants lives over time, using a start time kept in the player status model and the
 * LIFE_REGEN_WAIT_MINUTES config value. Each frame it turns whole elapsed intervals since that
 * start time into replenished lives. It then sets, moves or clears the start time, so the time is
 * kept while lives are below maximum and cleared at maximum. On pause it schedules a local
 * notification for when lives should be full again.
 */
using UnityEngine;
using ZalviZo;
using System;

public class LifeRegenController : MonoBehaviour
{
	[NamedText]
	[SerializeField]
	private string m_notificationTitle;

	[NamedText]
	[SerializeField]
	private string m_notificationBody;

    void OnApplicationPause(bool pause)
    {
        if (pause && Singleton<SaveData>.Instance.Initialised)
        {
            PlayerStatusModel model = Singleton<SaveData>.Instance.StatusModel;
            int curLives = model.GetLives();

            if (curLives < model.GetMaxLives())
            {
                int mins = Singleton<ZalviZo.AppConfiguration>.Instance.GetConfigurationInteger("LIFE_REGEN_WAIT_MINUTES").Value;
                DateTime? regenFromNullable = model.RegenFromTime;
                if (regenFromNullable.HasValue)
                {
                    DateTime regenFrom = regenFromNullable.GetValueOrDefault();
                    // The full refill time is one wait for each missing life, counted from the
                    // start time: with a 30-minute wait, 5 max and 2 lives, the notification comes
                    // 90 minutes after regenFrom.
                    DateTime time = regenFrom + TimeSpan.FromMinutes(mins * (model.GetMaxLives() - curLives));
                    Singleton<LocalNotificationScheduler>.Instance.ScheduleNotification(time, Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_notificationTitle), Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_notificationBody));
                }
            }
        }
    }

	void Update()
	{
		if (Singleton<SaveData>.Instance.Initialised 
			&& Singleton<Configuration>.Instance.Initialised)
		{
			PlayerStatusModel model = Singleton<SaveData>.Instance.StatusModel;
			int curLives = model.GetLives();
			int maxLives = model.GetMaxLives();

			if (model.RegenFromTime != null)
			{
				DateTime regenFrom = model.RegenFromTime.Value;

				// Check to see if we need to add more lives.
				TimeSpan timeSinceLastLifeRegen = DateTime.UtcNow.Subtract(regenFrom);
				int mins = Singleton<ZalviZo.AppConfiguration>.Instance.GetConfigurationInteger("LIFE_REGEN_WAIT_MINUTES").Value;
				// Only whole intervals count: 70 elapsed minutes with a 30-minute wait gives 2
				// lives, and the leftover 10 minutes are dropped when the start time is reset to
				// now.
				int gainedLives = (int)timeSinceLastLifeRegen.TotalMinutes / mins;

				// I know this is rather ineffecient, but it's more readable.
				for (int i = 0; i < gainedLives; i++)
				{
					Singleton<SaveData>.Instance.StatusModel.ReplenishLives(false);
				}

				if (gainedLives > 0)
				{
					if (model.GetLives() < maxLives)
					{
						Singleton<SaveData>.Instance.StatusModel.RegenFromTime = DateTime.UtcNow;
					}
					else
					{
						Singleton<SaveData>.Instance.StatusModel.RegenFromTime = null;
					}
				}
			}

			if (curLives < maxLives)
			{
				if (model.RegenFromTime == null)
				{
					Singleton<SaveData>.Instance.StatusModel.RegenFromTime = DateTime.UtcNow;
				}
			}
			else if (curLives == maxLives)
			{
				if (model.RegenFromTime != null)
				{
					Singleton<SaveData>.Instance.StatusModel.RegenFromTime = null;
				}
			}
		}
	}
}
