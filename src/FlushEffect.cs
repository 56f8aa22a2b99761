/*
 * Flashes a white Image that fades to transparent over 0.3 s and then hides; DOKill first ends any
 * earlier flash, so a quick second call starts the flash over.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 撮影時のフラッシュ.白く光って消えます
/// </summary>
public class FlushEffect : MonoBehaviour
{
	private const float FlushTimeSec = 0.3f;

	[SerializeField]
	private Image image;

	public void Init()
	{
		image.DOKill();
		image.gameObject.SetActive(true);
		image.color = Color.white;
		image.DOColor(new Color(1f, 1f, 1f, 0f), FlushTimeSec).OnComplete(() => image.gameObject.SetActive(false));
	}
}
