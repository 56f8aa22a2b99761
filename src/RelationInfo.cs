using System;
using UnityEngine;

/// <summary>
/// 親密度（恋愛度）レベルの情報
/// </summary>
public class RelationInfo : ScriptableObject
{
	public Talk TalkSheet;

	public class Relation
	{
		/// <summary>
		/// レベルアップ報酬の種類
		/// </summary>
		public enum PresentType
		{
			Item,
			Function,
		}
	}

	[Serializable]
	public class Talk
	{
		public TalkParam[] Param;

		[Serializable]
		public class TalkParam
		{
			public int mustExp;
			public int getExp;
			public int talkCoinMin;
			public int talkCoinMax;
			public int syncThreshold;
		}
	}
}
