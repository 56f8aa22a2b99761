/*
 * Shows the reaction gauge. The fill is ReactionLimit out of the manager's limit, or full during
 * cool time, and the remaining cool time is shown only while the manager reports cool time.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// リアクションゲージ.
/// 触った回数でたまり、いっぱいになるとクールタイムの残りを表示します
/// </summary>
public class ReactionGage : MonoBehaviour
{
	// クールタイムの長さ（分）
	private const int CoolTimeMinutes = 10;

	[SerializeField]
	private ReactionManager manager;
	[SerializeField]
	private Image fill;
	[SerializeField]
	private TextMeshProUGUI coolTimeText;

	protected ReactionManager Manager { get { return manager; } }

	/// <summary>
	/// クールタイムの残り
	/// </summary>
	public string CoolTimeText
	{
		get
		{
			// Cool time ends CoolTimeMinutes after ReactionMaxtime. For example, ReactionMaxtime
			// 12:00:00 and now 12:03:30 leave 6:30, shown as "06:30"; an end time already passed
			// clamps to "00:00".
			var remain = SingletonMono<SaveSystem>.Instance.SaveData.UserData.ReactionMaxtime.AddMinutes(CoolTimeMinutes) - DateTimeEx.Now;
			if (remain.Ticks < 0)
			{
				remain = System.TimeSpan.Zero;
			}
			return remain.Minutes.ToString("D2") + ":" + remain.Seconds.ToString("D2");
		}
	}

	/// <summary>
	/// ゲージの再計算
	/// </summary>
	public void Recalculate(bool goCoolTime, bool immediate)
	{
		float percent = 0f;
		UpdateGageValue(ref percent);
		fill.fillAmount = percent;
		coolTimeText.gameObject.SetActive(manager.IsCooltime);
		coolTimeText.text = CoolTimeText;
	}

	/// <summary>
	/// ゲージの現在の値（0..1）
	/// </summary>
	protected virtual void UpdateGageValue(ref float percent)
	{
		var userData = SingletonMono<SaveSystem>.Instance.SaveData.UserData;
		// For example, ReactionLimit 3 with Limit 10 gives 0.3; Clamp01 keeps larger counts at 1.
		percent = manager.IsCooltime ? 1f : Mathf.Clamp01((float)userData.ReactionLimit / manager.Limit);
	}
}
