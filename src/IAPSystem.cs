using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 課金システム.
/// ストア（アプリ内課金）はここには無いので、その代わりとして常に未購入で応えます:
/// 商品は無く、購入も復元も失敗します.
/// </summary>
public class IAPSystem : SingletonMono<IAPSystem>
{
	public bool IsInitialized { get; private set; }
	public bool IsInitializing { get; private set; }
	public bool IsPurchasing { get; private set; }
	public bool CanRestore { get { return true; } }

	/// <summary>
	/// 購入済みの商品
	/// </summary>
	public IEnumerable<string> BoughtIds { get { return new string[0]; } }

	/// <summary>
	/// 初期化.ストアに商品が無いので失敗します（IsInitialized は false のまま）
	/// </summary>
	public void Initialize(Action<bool> cb)
	{
		if (cb != null)
		{
			cb(false);
		}
	}

	public bool CheckProduct(string storeId)
	{
		return false;
	}

	/// <summary>
	/// 価格の表示.ストアに商品が無いので空
	/// </summary>
	public string GetPriceString(string storeId)
	{
		return string.Empty;
	}

	/// <summary>
	/// 購入の終わりを待つ.購入中になることが無いので何もしません
	/// </summary>
	public void AddBuyEndCallback(Action<bool> cb)
	{
	}

	/// <summary>
	/// 購入.ストアが無いので失敗します
	/// </summary>
	public void BuyProduct(string storeId, Action<bool> cb)
	{
		cb(false);
	}

	/// <summary>
	/// 購入の復元.ストアが無いので失敗します
	/// </summary>
	public void RestorePurchases(Action<bool> cb)
	{
		cb(false);
	}
}
