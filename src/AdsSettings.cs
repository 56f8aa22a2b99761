/*
 * Holds serializable ad-viewing state: a count of video ads watched and the time of the last ad.
 * Plain accessors expose both fields, and Reset clears only the counter, leaving the last-viewed
 * time as it was.
 */
using System;
using UnityEngine;

// 広告データクラス
[Serializable]
public class AdsSettings
{
	// クラス変数宣言
	[SerializeField]
	private int maioCount = 0;					// 動画広告回数
	[SerializeField]
	private DateTime lastAdsTime = DateTime.MinValue;	// 前回広告を見た時間

	// コンストラクタ
	public AdsSettings( )
	{
	}

	// プロパティ
	// 動画広告鑑賞回数
	public int MaioCount {
		get { return maioCount; }
		set { maioCount = value; }
	}
	// 最終広告鑑賞時刻
	public DateTime LastAdsTime {
		get { return lastAdsTime; }
		set { lastAdsTime = value; }
	}

	//-----------------------------------
	//public methods.

	public void Reset() {
		this.maioCount = 0;
	}

	//-----------------------------------

}
