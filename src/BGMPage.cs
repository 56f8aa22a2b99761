/*
 * Lists the home BGM rows from the SoundInfo asset as toggle items. Picking a row previews that
 * track at the saved BGM volume, and going back hands the picked row to the callback passed to
 * Reset. The item objects are built on the first Reset and reused after. Escape over the back
 * button and the back button itself both go through OnBack.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ホームBGMの選択ページ.
/// 曲を一覧にし、選んだ曲を試聴させ、戻る時に選んだ曲を返します
/// </summary>
public class BGMPage : OptionPage
{
	private const string SoundAssetPath = "Assets/SoundInfo";

	// 曲の項目の雛形
	[SerializeField]
	private GameObject itemPrefab;

	[SerializeField]
	private Transform itemParent;

	[SerializeField]
	private ToggleGroup toggleGroup;

	[SerializeField]
	private SoundSe soundCancelSe;

	[SerializeField]
	private GameObject backObject;

	private BGMItem[] items;
	private Action<SoundInfo.BgmData.BgmDataParam> callback;
	private SoundInfo.BgmData.BgmDataParam selected;

	/// <summary>
	/// 曲を並べ直す
	/// </summary>
	/// <param name="cb">戻る時に選んだ曲を受け取る</param>
	/// <param name="soundId">今の曲ID</param>
	public void Reset(Action<SoundInfo.BgmData.BgmDataParam> cb, int soundId)
	{
		callback = cb;
		var param = Resources.Load<SoundInfo>(SoundAssetPath).BgmDataSheet.Param;
		// Items are built only on the first call, and later calls index them by the sheet rows, so
		// the sheet is expected to keep the same length.
		if (items == null)
		{
			items = new BGMItem[param.Length];
			for (int i = 0; i < param.Length; i++)
			{
				items[i] = Instantiate(itemPrefab, itemParent, false).GetComponent<BGMItem>();
				items[i].Init(toggleGroup, OnItemSelected);
			}
		}

		// Cleared first so that when no row matches soundId, OnBack skips the callback unless the
		// user picks a track.
		selected = null;
		for (int i = 0; i < param.Length; i++)
		{
			items[i].Enable(param[i], param[i].id == soundId);
			if (param[i].id == soundId)
			{
				selected = param[i];
			}
		}
	}

	// 曲が選ばれたら試聴
	private void OnItemSelected(int soundId)
	{
		selected = Array.Find(items, item => item.Param.id == soundId).Param;
		OptionData optionData = SingletonMono<SaveSystem>.Instance.SaveData.OptionData;
		// The id is cast straight to a BGM tag, so BGM row ids and tag values are taken to be the
		// same numbers.
		SingletonMono<SoundSystem>.Instance.PlayBgm((SoundInfo.BgmTag.Tag)soundId, optionData.BGMVolume);
	}

	/// <summary>
	/// 戻る.選んだ曲を返します
	/// </summary>
	public void OnBack()
	{
		soundCancelSe.Play();
		Disable(FadeType.SlideDown);
		// Nothing is returned when there is no callback or nothing is selected.
		if (callback != null && selected != null)
		{
			callback(selected);
		}
	}

	private void Update()
	{
		if (InputSystem.GetEscapeDown() &&
			InputSystem.RaycastTarget(backObject))
		{
			OnBack();
		}
	}
}
