/*
 * Asset of talk data in three sheets. Talk rows give an identifier and type their key prefixes and
 * line counts. Serif rows hold each key's text, statements, motion and voice. Voice rows list
 * voice file names.
 */
using System;
using UnityEngine;

/// <summary>
/// 会話データ.
/// 会話の種類ごとのキー、セリフ、ボイスのシート
/// </summary>
public class TalkInfo : ScriptableObject
{
	public Talk TalkSheet;
	public Serif SerifSheet;
	public Voice VoiceSheet;

	[Serializable]
	public class Talk
	{
		public TalkParam[] Param;

		[Serializable]
		public class TalkParam
		{
			public CharaInfo.Talk.Identifier identifier;
			public CharaInfo.Talk.Type type;
			// セリフキーの前半.キー = keyFront + 番号
			public string[] keyFront;
			// キーごとのセリフ数
			public int[] keyCount;
		}
	}

	[Serializable]
	public class Serif
	{
		public SerifParam[] Param;

		[Serializable]
		public class SerifParam
		{
			public string key;
			public string text;
			// 拡張命令（bgm:, ls:, nx:, if:, ov:）を/区切り
			public string statement;
			/// <summary>
			/// Both stay -1 when a row sets no value.
			/// </summary>
			public int motionNo = -1;
			public int voiceId = -1;
		}
	}

	[Serializable]
	public class Voice
	{
		public VoiceParam[] Param;

		[Serializable]
		public class VoiceParam
		{
			public string fileName;
		}
	}
}
