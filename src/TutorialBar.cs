/*
 * Slides the extension and alarm bars with DOTween by tweening their anchors over half a second.
 * Appearing stretches the anchors across the full width at the top. The alarm bar disappears by
 * moving both anchors one full width to the right, off the parent.
 */
using DG.Tweening;
using UnityEngine;

public class TutorialBar : MonoBehaviour
{
	// 射影率：左右の少し外側まで置いておくための移動量設定
	private const float RightOffset = 88f;
	// Tweening処理の時間
	private const float Duration = 0.5f;

	// 可動させるバー
	[SerializeField]
	private RectTransform targetExtention = null;
	[SerializeField]
	private RectTransform targetAlarm = null;

	Tweener nowTweener = null;

	private float leftPosX;
	private float rightPosX;
	private float offPosX;

	// 拡張バーが現れる処理
	public void AppearExBar()
	{
		targetExtention.DOAnchorMax(new Vector2(1f, 1f), Duration);
		targetExtention.DOAnchorMin(new Vector2(0f, 1f), Duration);
	}

	// アラームバーを現れる処理
	public void AppearAlarmBar()
	{
		targetAlarm.DOAnchorMax(new Vector2(1f, 1f), Duration);
		targetAlarm.DOAnchorMin(new Vector2(0f, 1f), Duration);
	}

	// アラームバーを消すための処理
	public void DisappearAlarmBar()
	{
		targetAlarm.DOAnchorMax(new Vector2(2f, 1f), Duration);
		targetAlarm.DOAnchorMin(new Vector2(1f, 1f), Duration);
	}
}
