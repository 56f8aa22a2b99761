/*
 * Asks whether to watch a video ad for one lottery draw. After a successful ad it adds one
 * weighted-random item to the save, saves, and shows what was won; after a failed ad it shows the
 * no-ads dialog. IsShowing stays true from opening until the user declines or the ad ends.
 */
using UnityEngine;

/// <summary>
/// 動画を見てくじを引くダイアログ
/// </summary>
public class DialogUIVideoAds : MonoBehaviour
{
	private static readonly string[] VideoTexts = { "動画でくじ引き", "動画を視聴すると\nくじを1回引けます。" };
	private static readonly string[] VideoButtons = { "動画視聴", "閉じる" };

	[SerializeField]
	private GameSceneParser parser;

	/// <summary>
	/// 表示中か
	/// </summary>
	public bool IsShowing { get; private set; }

	public void OnVideoDialog()
	{
		IsShowing = true;
		SingletonMono<DialogSystem>.Instance.Show(VideoTexts, VideoButtons, (v) =>
		{
			if (v == 0)
			{
				// The end callback is registered before the ad starts, so its result is not
				// missed.
				SingletonMono<AdsSystem>.Instance.AddEndCallback(OnAdsEnd);
				SingletonMono<AdsSystem>.Instance.Show();
			}
			else
			{
				IsShowing = false;
			}
		});
	}

	private void OnAdsEnd(bool success)
	{
		IsShowing = false;
		if (!success)
		{
			SingletonMono<DialogSystem>.Instance.Show(AdsSystem.DialogNoAds, AdsSystem.DialogNoAdsButton);
			return;
		}
		var itemData = SingletonMono<SaveSystem>.Instance.SaveData.ItemData;
		var item = Draw();
		itemData.AddItem(item, 1);
		SingletonMono<SaveSystem>.Instance.Save();
		SingletonMono<DialogSystem>.Instance.Show(new string[] { "くじ引き", itemData.GetItemName(item) + "を手に入れました！" }, "OK");
	}

	// 抽選（割合の重み付き）
	private ItemInfo.Item.ID Draw()
	{
		int total = 0;
		foreach (var param in parser.HtLottery)
		{
			total += param.percent;
		}
		// Unity's int Random.Range excludes the maximum. With weights 70 and 30 the total is 100,
		// so draws 0 to 69 pick the first item and 70 to 99 the second.
		int rand = Random.Range(0, total);
		foreach (var param in parser.HtLottery)
		{
			rand -= param.percent;
			if (rand < 0)
			{
				return param.item;
			}
		}
		// Reached when no weight brings rand below zero. With every weight 0, the total is 0,
		// Range(0, 0) gives 0, and subtracting 0 never makes it negative.
		return ItemInfo.Item.ID.Coin;
	}
}
