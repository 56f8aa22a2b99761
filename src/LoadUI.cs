/*
 * Fades the CanvasGroup toward a target alpha every frame. FadeIn and FadeOut only set that
 * target, so callers poll IsEnableUI to know when the screen is fully covered and IsShowUI to know
 * when it has fully cleared.
 */
using UnityEngine;

/// <summary>
/// ローディングUI.
/// フェードインで画面を覆い、フェードアウトで消えます
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class LoadUI : MonoBehaviour
{
	private const float FadeTime = 0.3f;

	private CanvasGroup canvasGroup;
	private float target;

	/// <summary>
	/// 画面を覆い切ったか
	/// </summary>
	public bool IsEnableUI { get { return canvasGroup.alpha >= 1f; } }

	/// <summary>
	/// まだ見えているか
	/// </summary>
	public bool IsShowUI { get { return canvasGroup.alpha > 0f; } }

	private void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0f;
	}

	private void Update()
	{
		// A full fade takes FadeTime (0.3 s) and ends exactly on the target.
		canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, target, Time.deltaTime / FadeTime);
	}

	public void FadeIn()
	{
		target = 1f;
	}

	public void FadeOut()
	{
		target = 0f;
	}
}
