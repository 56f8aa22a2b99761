/*
 * Holds a scene's BGM tag and plays it through SoundSystem at the BGM volume saved in the options
 * when Play is called, or stops it.
 */
using UnityEngine;

/// <summary>
/// シーンのBGM
/// </summary>
public class SoundBgm : MonoBehaviour
{
	[SerializeField]
	private SoundInfo.BgmTag.Tag bgmTag;

	public SoundInfo.BgmTag.Tag Tag { get { return bgmTag; } }

	public void SetTag(SoundInfo.BgmTag.Tag tag)
	{
		bgmTag = tag;
	}

	public void Play()
	{
		SingletonMono<SoundSystem>.Instance.PlayBgm(bgmTag, SingletonMono<SaveSystem>.Instance.SaveData.OptionData.BGMVolume);
	}

	public void Stop()
	{
		SingletonMono<SoundSystem>.Instance.StopBgm(bgmTag, 1f);
	}
}
