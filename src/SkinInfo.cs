/*
 * Asset listing UI skins, each row with an id, name, path, icon, description, lock flag and voice
 * ids, plus enums naming skin colors and skin images.
 */
using System;
using UnityEngine;

/// <summary>
/// UIスキン情報
/// </summary>
public class SkinInfo : ScriptableObject
{
	public Data DataSheet;

	[Serializable]
	public class Data
	{
		public DataParam[] Param;

		[Serializable]
		public class DataParam
		{
			public int id;
			public string name;
			public string path;
			public string icon;
			public string description;
			public bool isLock;
			public int[] voiceId;
		}
	}

	public class Types
	{
		/// <summary>
		/// スキンの色の種類
		/// </summary>
		public enum Color
		{
			Normal,
			Lock,
			Main,
			Text_main,
			Yes_main,
			Yes_sub,
			No_main,
			No_sub,
			New_main,
			Warn_main,
			Deactive_main,
			Deactive_sub,
			GrayChar,
			/// <summary>
			/// As the last entry, its value (13) equals the number of colors above it.
			/// </summary>
			MAX,
		}

		/// <summary>
		/// スキンの画像の種類
		/// </summary>
		public enum Image
		{
			Button_no_M,
			Button_yes_S,
			Yes_sub,
			Deactive_sub,
			deactive_M,
			deactive_S,
		}
	}
}
