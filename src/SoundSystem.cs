/*
 * Plays looping BGM and the alarm sound. BGM clips are loaded from Resources by tag name. Volumes
 * are set through one AudioMixer parameter per Division. StopBgm fades out in a coroutine kept in
 * fade, so a later play or stop can cancel it. The alarm plays through an IAlarmSound that is
 * chosen by platform on first use and reloaded only when the sound id changes; ResetAlarm drops it
 * so it is built again.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// サウンドシステム.
/// BGMとアラーム音を鳴らします
/// </summary>
public class SoundSystem : SingletonMono<SoundSystem>
{
	/// <summary>
	/// 音量の区分
	/// </summary>
	public enum Division
	{
		BGM,
		SE,
	}

	private const string SoundAssetPath = "Assets/SoundInfo";
	private const string BgmFolder = "Sound/BGM/";

	// BGM
	[SerializeField]
	private AudioSource bgmSource;
	// アラーム
	[SerializeField]
	private AudioSource alarmSource;

	private SoundInfo soundInfo;
	private SoundInfo.BgmTag.Tag bgmTag;
	private Coroutine fade;
	private IAlarmSound alarmSound;
	private int alarmSoundId = -1;

	protected override void Awake()
	{
		base.Awake();

		// Only the object that is Instance loads the sound sheet that GetNameBGM and GetAlarmParam
		// read.
		if (this == Instance)
		{
			soundInfo = Resources.Load<SoundInfo>(SoundAssetPath);
		}
	}

	/// <summary>
	/// シーン切り替え時のリセット.下げていた音量を戻します
	/// </summary>
	public void Reset()
	{
		SetVolume(Division.BGM, SingletonMono<SaveSystem>.Instance.SaveData.OptionData.BGMVolume);
	}

	/// <summary>
	/// 音量の設定
	/// </summary>
	public void SetVolume(Division division, float volume)
	{
		// Linear 0..1 volume becomes decibels for a parameter such as "BGMVolume": 1 gives 0 dB,
		// 0.5 about -6 dB, 0.1 gives -20 dB. A volume of 0 or less gives -80 dB, since Log10(0)
		// would be negative infinity.
		bgmSource.outputAudioMixerGroup.audioMixer.SetFloat(division + "Volume", (volume <= 0f) ? -80f : Mathf.Log10(volume) * 20f);
	}

	public void PlayBgm(SoundInfo.BgmTag.Tag tag, float volume)
	{
		// With BGM switched off in the options, nothing changes here, so a tune already playing
		// keeps playing.
		if (!SingletonMono<SaveSystem>.Instance.SaveData.OptionData.BGMCheck)
		{
			return;
		}
		StopFade();
		SetVolume(Division.BGM, volume);
		// This undoes a lowered volume left by a cancelled fade; the level asked for is held by
		// the mixer.
		bgmSource.volume = 1f;
		// The same tag that is still playing carries on without restarting; a different or stopped
		// one loads the clip named after the tag.
		if (bgmTag != tag || !bgmSource.isPlaying)
		{
			bgmTag = tag;
			bgmSource.clip = Resources.Load<AudioClip>(BgmFolder + tag);
			bgmSource.loop = true;
			bgmSource.Play();
		}
	}

	/// <summary>
	/// BGMをフェードアウトして止める
	/// </summary>
	public void StopBgm(float fadeTime)
	{
		StopFade();
		if (bgmSource.isPlaying)
		{
			fade = StartCoroutine(FadeOut(fadeTime));
		}
	}

	/// <summary>
	/// 指定のBGMが鳴っている時だけ止める
	/// </summary>
	public void StopBgm(SoundInfo.BgmTag.Tag tag, float fadeTime)
	{
		if (bgmTag == tag)
		{
			StopBgm(fadeTime);
		}
	}

	public void PauseBgm()
	{
		bgmSource.Pause();
	}

	public void UnPauseBgm()
	{
		bgmSource.UnPause();
	}

	public string GetNameBGM(int id)
	{
		var param = System.Array.Find(soundInfo.BgmDataSheet.Param, p => p.id == id);
		return param != null ? param.name : string.Empty;
	}

	/// <summary>
	/// アラーム音を鳴らす
	/// </summary>
	public void PlayAlarm(int soundId, float volume)
	{
		if (alarmSound == null)
		{
			alarmSound = CreateAlarmSound();
		}
		// The value -1, set at start and by ResetAlarm, forces a load on the first call.
		if (alarmSoundId != soundId)
		{
			alarmSound.Load(GetAlarmParam(soundId).path);
			alarmSoundId = soundId;
		}
		alarmSource.volume = volume;
		alarmSound.Play();
	}

	/// <summary>
	/// アラーム音の情報（無いIDは先頭の音）
	/// </summary>
	public SoundInfo.Alarm.AlarmParam GetAlarmParam(int soundId)
	{
		return System.Array.Find(soundInfo.AlarmSheet.Param, p => p.id == soundId) ?? soundInfo.AlarmSheet.Param[0];
	}

	public void StopAlarm()
	{
		if (alarmSound != null)
		{
			alarmSound.Stop();
		}
	}

	/// <summary>
	/// アラーム設定の変更後、読み込んだ音を開放する
	/// </summary>
	public void ResetAlarm()
	{
		if (alarmSound != null)
		{
			alarmSound.Release();
			alarmSound = null;
			alarmSoundId = -1;
		}
	}

	private IAlarmSound CreateAlarmSound()
	{
		// Elsewhere the default player is given alarmSource, which the volume set in PlayAlarm
		// acts on.
		if (Application.platform == RuntimePlatform.Android)
		{
			return new AndroidAlarmSound();
		}
		var sound = new DefaultAlarmSound();
		sound.Init(alarmSource);
		return sound;
	}

	private void StopFade()
	{
		if (fade != null)
		{
			StopCoroutine(fade);
			fade = null;
		}
	}

	private IEnumerator FadeOut(float fadeTime)
	{
		// Volume falls linearly from 1: with fadeTime 2 it is 0.75 after 0.5 s. A fadeTime of 0 or
		// less skips the loop and stops at once.
		for (float time = fadeTime; time > 0f; time -= Time.deltaTime)
		{
			bgmSource.volume = time / fadeTime;
			yield return null;
		}
		bgmSource.Stop();
		// This is cleared so a later StopFade does not try to stop a finished coroutine.
		fade = null;
	}
}
