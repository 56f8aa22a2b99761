// Stand-in for DOTween's extension methods (DG.Tweening): tween control and settings, DOKill and the shortcuts on
// Transform and CanvasGroup, and DOTweenModuleUI's shortcuts on RectTransform and Image.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class TweenExtensions
	{
		/// <summary>
		/// This stub has no pause, so any tween not yet completed or killed, including one still in
		/// its delay, counts as playing; in DOTween a paused tween does not.
		/// </summary>
		public static bool IsPlaying(this Tween t) { return t.active; }
		public static void Kill(this Tween t, bool complete = false) { t.Kill(complete); }
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}

	public static class ShortcutExtensions
	{
		public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return DOTween.To(target, () => target.alpha, v => target.alpha = v, endValue, duration, Mathf.LerpUnclamped);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.To(target, () => target.localPosition.x, v =>
			{
				var p = target.localPosition;
				p.x = Snap(v, snapping);
				target.localPosition = p;
			}, endValue, duration, Mathf.LerpUnclamped);
		}

		// No rotation maths here: the angles are the transform's Euler angles, turned the short way round (RotateMode.Fast).
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return DOTween.To(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration,
				(a, b, t) => new Vector3(Turn(a.x, b.x, t), Turn(a.y, b.y, t), Turn(a.z, b.z, t)));
		}

		static float Turn(float from, float to, float t)
		{
			float delta = (to - from) % 360f;
			if (delta > 180f) delta -= 360f;
			if (delta < -180f) delta += 360f;
			return from + delta * t;
		}

		internal static float Snap(float v, bool snapping) { return snapping ? (float)Math.Round(v) : v; }
	}

	public static class DOTweenModuleUI
	{
		public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.To(target, () => target.anchoredPosition.x, v =>
			{
				var p = target.anchoredPosition;
				p.x = ShortcutExtensions.Snap(v, snapping);
				target.anchoredPosition = p;
			}, endValue, duration, Mathf.LerpUnclamped);
		}

		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.To(target, () => target.anchoredPosition.y, v =>
			{
				var p = target.anchoredPosition;
				p.y = ShortcutExtensions.Snap(v, snapping);
				target.anchoredPosition = p;
			}, endValue, duration, Mathf.LerpUnclamped);
		}

		public static Tweener DOAnchorMin(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return DOTween.To(target, () => target.anchorMin, v => target.anchorMin = Snap(v, snapping), endValue, duration, Lerp);
		}

		public static Tweener DOAnchorMax(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return DOTween.To(target, () => target.anchorMax, v => target.anchorMax = Snap(v, snapping), endValue, duration, Lerp);
		}

		public static Tweener DOPivotY(this RectTransform target, float endValue, float duration)
		{
			return DOTween.To(target, () => target.pivot.y, v =>
			{
				var p = target.pivot;
				p.y = v;
				target.pivot = p;
			}, endValue, duration, Mathf.LerpUnclamped);
		}

		public static Tweener DOColor(this Image target, Color endValue, float duration)
		{
			return DOTween.To(target, () => target.color, v => target.color = v, endValue, duration,
				(a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t));
		}

		static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return a + (b - a) * t; }

		static Vector2 Snap(Vector2 v, bool snapping)
		{
			return new Vector2(ShortcutExtensions.Snap(v.x, snapping), ShortcutExtensions.Snap(v.y, snapping));
		}
	}
}
