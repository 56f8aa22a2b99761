/*
 * Shows the alarm sounds as toggle items, lets the user preview them, and hands the chosen sound
 * and volume back through the callback given to Reset. Reset must run before the page is used: it
 * stores the callback, id and volume, sets the slider, and fills one item per alarm row. While the
 * page is showing, picking an item or moving the slider replays the alarm; otherwise they only
 * update the stored id and volume. Deciding and backing out both return the choice, stop the
 * preview and remove the page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アラーム：音設定ページ
/// アラーム音の一覧から選び、試聴と音量を決めて呼び出し元へ返す
/// </summary>
public class AlarmSoundPage : Page
{
	private const string SoundAssetPath = "Assets/SoundInfo";

	/// <summary>
	/// 選んだ音と音量を受け取る
	/// </summary>
	public delegate void Callback(SoundInfo.Alarm.AlarmParam select, float volume);

	[SerializeField]
	private AlarmPageController controller;
	[SerializeField]
	private ToggleGroup toggleGroup;
	[SerializeField]
	private AlarmSoundItem itemPrefab;	// 音アイテムの雛形
	[SerializeField]
	private Transform itemParent;		// 音アイテムの親
	[SerializeField]
	private Slider volumeSlider;		// 音量

	private SoundInfo soundInfo;
	private List<AlarmSoundItem> items = new List<AlarmSoundItem>();
	private Callback callback;
	private int soundId;
	private float volume;
	private bool isShow;	// 表示中（試聴する）

	private SoundInfo Info
	{
		get
		{
			// 一覧を作る時に読む
			if (soundInfo == null)
			{
				// The asset is loaded on first use and cached, so later Resets reuse the same
				// SoundInfo.
				soundInfo = Resources.Load<SoundInfo>(SoundAssetPath);
			}
			return soundInfo;
		}
	}

	private void Awake()
	{
		// The template stays hidden so that only its clones appear in the list.
		itemPrefab.gameObject.SetActive(false);
	}

	/// <summary>
	/// 音の情報を取得する（無いIDは先頭の音）
	/// </summary>
	public SoundInfo.Alarm.AlarmParam GetSoundInfo(int soundId)
	{
		return SingletonMono<SoundSystem>.Instance.GetAlarmParam(soundId);
	}

	/// <summary>
	/// 選択中の音と音量、戻り先を設定する
	/// </summary>
	public void Reset(Callback cb, int soundId, float volume)
	{
		callback = cb;
		this.soundId = soundId;
		this.volume = volume;
		volumeSlider.value = volume;

		var param = Info.AlarmSheet.Param;
		for (int i = 0; i < param.Length; i++)
		{
			// Items are only ever added. A Reset with 5 rows after one with 8 keeps all 8 objects
			// and hides the last 3 in the loop below.
			if (items.Count <= i)
			{
				var item = Instantiate(itemPrefab, itemParent, false);
				item.Init(toggleGroup, OnItemSelected);
				items.Add(item);
			}
			// Only the row whose id equals soundId starts selected; if no row matches, no item is
			// marked.
			items[i].Enable(param[i], param[i].id == soundId);
		}
		for (int i = param.Length; i < items.Count; i++)
		{
			items[i].Disable();
		}
	}

	public override Animator Enable(FadeType type)
	{
		isShow = true;
		return base.Enable(type);
	}

	public override Animator Disable(FadeType type)
	{
		isShow = false;
		return base.Disable(type);
	}

	/// <summary>
	/// 音を選んだ時（試聴）
	/// </summary>
	private void OnItemSelected(int soundId)
	{
		this.soundId = soundId;
		if (isShow)
		{
			// Each pick replays the alarm at the volume currently stored.
			SingletonMono<SoundSystem>.Instance.PlayAlarm(soundId, volume);
		}
	}

	/// <summary>
	/// 音量を変えた時（試聴）
	/// </summary>
	public void OnVolumeChanged(float value)
	{
		volume = value;
		if (isShow)
		{
			SingletonMono<SoundSystem>.Instance.PlayAlarm(soundId, volume);
		}
	}

	/// <summary>
	/// 決定ボタンを押した時
	/// </summary>
	public void OnDecide()
	{
		// Uses the callback stored by Reset and the param looked up through SoundSystem by id, not
		// the row held by the list item.
		callback(GetSoundInfo(soundId), volume);
		SingletonMono<SoundSystem>.Instance.StopAlarm();
		controller.RemovePage(FadeType.SlideDown);
	}

	/// <summary>
	/// 戻る時も選んだ音を返して閉じる
	/// </summary>
	public override bool CheckEnd()
	{
		OnDecide();
		// Back navigation goes through OnDecide, so leaving always returns the current choice; the
		// page has already asked the controller to remove it before false is returned.
		return false;
	}
}
