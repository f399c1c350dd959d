/*
 * When the app pauses, it schedules a local notification for the end of each main-set gate's wait,
 * covering only gates at the player's next level that still fail and have time left.
 */
using System;
using ZalviZo;
using UnityEngine;

public class MapTemplateLockConditionNotifications : MonoBehaviour {
	private void OnApplicationPause( bool pause ) {
		if( pause == true ) {
			AllAreaData areaData = AreaDataManager.Instance.GetAllAreaData( null );
			MapTemplateLockCondition[] conditions = areaData.GetMapTemplate().m_lockConditions;

			foreach( MapTemplateLockCondition condition in conditions ) {

				// A null level set ref selects the main level set throughout.
				if( SaveData.Instance.Initialised && SaveData.Instance.ProgressModel.GetNextLevelToComplete( null ) == condition.m_atLevel && !condition.Passes( null ) && condition.GetTimeRemaining( null ) > TimeSpan.Zero ) {
					DateTime notificationTime = DateTime.UtcNow + condition.GetTimeRemaining( null );
					string mainLevelSetMessage = LanguageProvider.Instance.GetNamedTextImmediate( "notification_gate_open" );
					LocalNotificationScheduler.Instance.ScheduleNotification( notificationTime, mainLevelSetMessage, mainLevelSetMessage );
				}
			}
		}
	}
}
