/*
 * Serializable user profile and daily counters. The limit fields start full, and ResetOverday
 * refills them and clears HighTouchBonus when a new day begins.
 */
using System;
using UnityEngine;

/// <summary>
/// ユーザーデータ
/// </summary>
[Serializable]
public class UserData
{
	// 1日のキャッシュクリア回数
	public const int CoolTimeLimitMax = 3;
	// 1日のシェア報酬回数
	public const int ShareRewardLimitMax = 1;

	public string Name = string.Empty;
	public string FamilyName = string.Empty;
	public int BirthMonth = 1;
	public int BirthDay = 1;
	public int Job;
	public int SkinId = 20000;
	public int ClosetLevel = 1;
	public int MainStory;
	public int Sync;
	public int HighTouchBonus;
	public int ReactionLimit;
	/// <summary>
	/// These start at their daily maximums, 3 and 1, the same values ResetOverday restores.
	/// </summary>
	public int CoolTimeLimit = CoolTimeLimitMax;
	public int ShareRewardLimit = ShareRewardLimitMax;
	public int IsChangeClothes;

	public DateTime HighTouchBonusTime = DateTime.MinValue;
	public DateTime SleepBonusTime = DateTime.MinValue;
	public DateTime LastAlarmTime = DateTime.MinValue;
	public DateTime LastLoginTime = DateTime.MinValue;
	public DateTime StudyChangeTime = DateTime.MinValue;
	public DateTime ReactionMaxtime = DateTime.MinValue;

	/// <summary>
	/// 日を跨いだ時のリセット（ハイタッチボーナス時）
	/// </summary>
	public void ResetOverday()
	{
		// ReactionLimit, the times and the other fields are left untouched; only these three
		// counters reset with the day.
		HighTouchBonus = 0;
		CoolTimeLimit = CoolTimeLimitMax;
		ShareRewardLimit = ShareRewardLimitMax;
	}
}
