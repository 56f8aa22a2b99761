/*
 * One pooled item-gain popup. Initialize stores the pool's recycle action and hides the popup.
 * Play shows the coin or ticket icon with a "+" count at a local position. A coroutine then hides
 * it after one second, returns it to the pool and finally runs the end callback.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// アイテム獲得の演出ひとつ.終わるとプールに戻ります
/// </summary>
public class ItemEffect : MonoBehaviour
{
	private const float Duration = 1f;

	[SerializeField]
	private GameObject coinIcon;
	[SerializeField]
	private GameObject ticketIcon;
	[SerializeField]
	private TextMeshProUGUI countText;

	private Action<ItemEffect> recycle;

	public void Initialize(Action<ItemEffect> recycle)
	{
		this.recycle = recycle;
		gameObject.SetActive(false);
	}

	public void Play(GetItemEffectManager.Icon icon, string text, Vector2 position, Action endCallback)
	{
		gameObject.SetActive(true);
		coinIcon.SetActive(icon == GetItemEffectManager.Icon.Coin);
		ticketIcon.SetActive(icon == GetItemEffectManager.Icon.Ticket);
		countText.text = "+" + text;
		transform.localPosition = position;
		StartCoroutine(End(endCallback));
	}

	private IEnumerator End(Action endCallback)
	{
		// WaitForSeconds uses scaled time, so a time scale of zero delays the return to the pool.
		yield return new WaitForSeconds(Duration);
		gameObject.SetActive(false);
		recycle(this);
		if (endCallback != null)
		{
			endCallback();
		}
	}
}
