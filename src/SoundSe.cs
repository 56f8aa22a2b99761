/*
 * Plays one clip through the attached AudioSource. The on/off switch and the volume come from the
 * options unless a static override, shared by every SoundSe, is set.
 */
using UnityEngine;

/// <summary>
/// 効果音.
/// 音量とオンオフはオプションに従います（設定画面では一時的に上書き）
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundSe : MonoBehaviour
{
	// 上書きする音量.負ならオプションの音量
	private static float globalVolume = -1f;
	// 上書きするオンオフ
	private static bool? globalEnable;

	[SerializeField]
	private AudioClip clip;

	public void Play()
	{
		OptionData option = SingletonMono<SaveSystem>.Instance.SaveData.OptionData;
		if (globalEnable ?? option.SECheck)
		{
			var source = GetComponent<AudioSource>();
			source.clip = clip;
			// A negative override falls back to the option. For example, SetGlovalVolume(0.5f)
			// plays at 0.5, and SetGlovalVolume(-1f) restores the option volume.
			source.volume = globalVolume < 0f ? option.SEVolume : globalVolume;
			source.Play();
		}
	}

	public static void SetGlovalVolume(float volume)
	{
		globalVolume = volume;
	}

	public static void EnableGlobal(bool enable)
	{
		globalEnable = enable;
	}

	public static void DisableGlobal()
	{
		globalEnable = null;
	}
}
