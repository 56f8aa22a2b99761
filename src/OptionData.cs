/*
 * Serializable player options: volumes and on/off flags for BGM, SE and voice, text advance
 * settings, and device toggles. Each option is a private field that Unity serializes, exposed
 * through a plain get/set property with no range checks.
 */
using System;
using UnityEngine;

// オプションデータクラス
[Serializable]
public class OptionData
{
	// クラス変数宣言
	[SerializeField]
	private int bgmID;			            // ゲーム開始時に流していた曲ID
	/// <summary>
	/// Defaults come from field initializers, so a fresh object starts with BGM at 0.87, SE and
	/// voice at 1, and all three sounds on.
	/// </summary>
	[SerializeField]
	private float bgmVolume = 0.87f;			// BGM音量
	[SerializeField]
	private float seVolume = 1f;			// SE音量
	[SerializeField]
	private float voiceVolume = 1f; 		// ボイス音量
	[SerializeField]
	private bool bgmCheck = true;			// BGMオンオフフラグ		
	[SerializeField]
	private bool seCheck = true;			// SEオンオフフラグ
	[SerializeField]
	private bool voiceCheck = true; 		// ボイスオンオフフラグ
	[SerializeField]
	private bool textManual = true; 		// テキスト自動送り設定
	/// <summary>
	/// Setters do not clamp values, so any range limit on speed or volume must be enforced by the
	/// callers.
	/// </summary>
	[SerializeField]
	private float textSpeed = 0.663f;		// テキストスピード
	/// <summary>
	/// Energy saving starts off, while vibration and gyro start on.
	/// </summary>
	[SerializeField]
	private bool energySaving = false;		// 省エネモード
	[SerializeField]
	private bool vibration = true;          // 振動
	[SerializeField]
	private bool gyro = true;					// ジャイロ

	// コンストラクタ
	public OptionData()
	{
	}

	//-------------------------------
	// プロパティ
	// 曲ID
	public int BGMId {
		// bgmID has no initializer, so it starts at 0.
		get { return bgmID; }
		set { bgmID = value; }
	}

	// BGM音量
	public float BGMVolume {
		get { return bgmVolume; }
		set { bgmVolume = value; }
	}

	// SE音量
	public float SEVolume {
		get { return seVolume; }
		set { seVolume = value; }
	}

	// ボイス音量
	public float VoiceVolume {
		get { return voiceVolume; }
		set { voiceVolume = value; }
	}

	// BGMのオンオフ
	public bool BGMCheck {
		get { return bgmCheck; }
		set { bgmCheck = value; }
	}

	// SEのオンオフ
	public bool SECheck {
		get { return seCheck; }
		set { seCheck = value; }
	}

	// Voiceのオンオフ
	public bool VoiceCheck {
		get { return voiceCheck; }
		set { voiceCheck = value; }
	}

	// テキスト自動送り設定
	public bool TextManual {
		get { return textManual; }
		set { textManual = value; }
	}

	// テキストスピード
	public float TextSpeed {
		get { return textSpeed; }
		set { textSpeed = value; }
	}

	// 省エネモード
	public bool EnergySaving {
		get { return energySaving; }
		set { energySaving = value; }
	}

	// 振動オンオフ
	public bool Vibration {
		get { return vibration; }
		set { vibration = value; }
	}

	// ジャイロオンオフ
	public bool Gyro {
		get { return gyro; }
		set { gyro = value; }
	}
}
