/*
 * OnBack sets only the scrolling content's anchored y to 0 and keeps its x as it was.
 */
using UnityEngine;

/// <summary>
/// 情報ページの本文.戻る時に先頭へ戻します
/// </summary>
public class DisplayText : MonoBehaviour
{
	// スクロールする本文
	[SerializeField]
	private RectTransform content;

	public void OnBack()
	{
		var pos = content.anchoredPosition;
		content.anchoredPosition = new Vector2(pos.x, 0);
	}
}
