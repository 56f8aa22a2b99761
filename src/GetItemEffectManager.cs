/*
 * Takes an effect from the pool and plays it with the given icon, text, position and end callback.
 */
using System;
using UnityEngine;

/// <summary>
/// アイテム獲得の演出
/// </summary>
public class GetItemEffectManager : MonoBehaviour
{
	public enum Icon
	{
		Coin,
		Ticket,
	}

	[SerializeField]
	private ItemEffectPool pool;

	public void Begin(Icon icon, string text, Vector2 position, Action endCallback)
	{
		pool.GetObject().Play(icon, text, position, endCallback);
	}
}
