/*
 * Implements IAlarm on Android: weekday alarms go to native code through CallMethod, while
 * situation alarms become daily repeating notifications through NotificationSystem, with a sound
 * taken from the table loaded in the constructor.
 */
using UnityEngine;

using System.Collections.Generic;


// Android用アラーム処理
public class AndroidAlarm : AndroidAdapter, IAlarm
{
	private const string SoundFileExtention = ".wav";

	// サウンドパス
	private Dictionary<int, string> soundDic = new Dictionary<int, string>();

	// コンストラクタ(Activity設定のみ)
	public AndroidAlarm()
	{
		Initialize("jp.jalratia.makessei.alarm.Alarm");
		CallMethod("Initialize", Singleton<AndroidSystem>.Instance.Activity);

		// サウンドID
		var info = Resources.Load<SoundInfo>("Assets/SoundInfo");
		foreach(var param in info.AlarmSheet.Param)
		{
			// Add throws if the sound sheet lists an id twice.
			soundDic.Add(param.id, param.path);
		}
	}
	// アラームキャンセル
	public void Clear()
	{
		// 7曜日すべて削除
		for(int i=0, iEnd = AlarmSystem.DayOfWeekCount; i<iEnd; ++i)
		{
			// Cancels ids 0 to 6, the weekday ids that SetAlarm receives.
			CallMethod("CancelAlarm", i);
		}

		// シチュエーションアラームのNotificationをキャンセル
		NotificationSystem notif = SingletonMono<NotificationSystem>.Instance;
		// Every situation id slot up to SituationMaxCount is cancelled, enabled or not.
		for (int i=AlarmSettings.StartSituationId, iEnd=AlarmSettings.StartSituationId + AlarmSettings.SituationMaxCount; i<iEnd; ++i)
		{
			notif.CancelNorification(i);
		}
	}
	
	// アラーム設定
	public void SetAlarm(int id, System.DateTime time, AlarmSettings settings)
	{
		CallMethod("SetAlarm", time.Year, time.Month, time.Day, time.Hour, time.Minute, id);
	}
	
	// シチュエーションアラーム設定
	public void SetSituationAlarm(int id, System.DateTime time, AlarmSettings.SituationAlarm situation)
	{
		// シチュエーションアラームはNotificationで登録する
		NotificationSystem notif = SingletonMono<NotificationSystem>.Instance;
		// The sound is looked up by SoundId, which throws if the table lacks it; only the file
		// name, without folder or extension, is passed.
		notif.SetNotification(id, AlarmSystem.SituAlarmNotifTitle, AlarmSystem.GetSituationNotify(situation.Category), time,
		                      NotificationSystem.Repeat.Day, System.IO.Path.GetFileNameWithoutExtension(soundDic[situation.SoundId]));
	}

	//　通知からアプリ起動した際に起床時間が渡されているか確認
	public int GetAppStartAlarmId()
	{
		return Singleton<AndroidSystem>.Instance.ActivityAdapter.GetLaunchAlarmId();
	}
}
