/*
 * Two extension helpers: a SetActive that only acts on a change, and an in-place list shuffle.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 拡張メソッド
/// </summary>
public static class GameObjectExtension
{
	/// <summary>
	/// 状態が変わる時だけSetActiveします
	/// </summary>
	public static void HxSetActive(this GameObject go, bool active)
	{
		if (go.activeSelf != active)
		{
			go.SetActive(active);
		}
	}

	/// <summary>
	/// シャッフル
	/// </summary>
	public static void HxShuffle<T>(this IList<T> list)
	{
		// This is a Fisher–Yates shuffle: the int Random.Range excludes its maximum, so j runs
		// from 0 to i and every order is equally likely.
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}
}
