/*
 * Shows the home clock. Every frame, Update writes the current time as H:mm. When the date, hour
 * or minute differs from the last recorded time, it records the new time and calls every callback
 * added through AddUpdateCallback. RefreshNotification rebuilds this object's layout at once.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ホームの時刻表示.
/// 分が変わると通知（アラーム、シチュエーション）を更新させます
/// </summary>
public class TimeInfo : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI timeText;

	private Action updateCallback;
	private DateTime lastTime;

	public void AddUpdateCallback(Action cb)
	{
		updateCallback += cb;
	}

	/// <summary>
	/// 通知の表示が変わった時にレイアウトを更新
	/// </summary>
	public void RefreshNotification()
	{
		LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
	}

	private void Update()
	{
		var now = DateTimeEx.Now;
		timeText.text = now.ToString("H:mm");
		if (now.Date != lastTime.Date || now.Hour != lastTime.Hour || now.Minute != lastTime.Minute)
		{
			lastTime = now;
			if (updateCallback != null)
			{
				updateCallback();
			}
		}
	}
}
