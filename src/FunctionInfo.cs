/*
 * Serialized table asset of unlockable features; each row has an id, name, icon, description and a
 * list of voice ids.
 */
using System;
using UnityEngine;

/// <summary>
/// 機能情報（ボイス、手紙など商品で解放されるもの）
/// </summary>
public class FunctionInfo : ScriptableObject
{
	public Table TableSheet;

	[Serializable]
	public class Table
	{
		public TableParam[] Param;

		[Serializable]
		public class TableParam
		{
			public int id;
			public string name;
			public string icon;
			public string description;
			public int[] voiceId;
		}
	}
}
