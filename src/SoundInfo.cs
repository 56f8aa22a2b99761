/*
 * Asset of sound data: alarm rows with an id, name and path, BGM rows with an id and name, and the
 * BgmTag enum used to pick the BGM.
 */
using System;
using UnityEngine;

/// <summary>
/// サウンド情報
/// </summary>
public class SoundInfo : ScriptableObject
{
	public Alarm AlarmSheet;
	public BgmData BgmDataSheet;

	[Serializable]
	public class Alarm
	{
		public AlarmParam[] Param;

		[Serializable]
		public class AlarmParam
		{
			public int id;
			public string name;
			public string path;
		}
	}

	[Serializable]
	public class BgmData
	{
		public BgmDataParam[] Param;

		[Serializable]
		public class BgmDataParam
		{
			public int id;
			public string name;
		}
	}

	public class BgmTag
	{
		public enum Tag
		{
			Turing_aquarium,
			Good_night_see_you_tomorrow,
			Electricity_falling_day,
		}
	}
}
