// Stand-in for DOTween (DG.Tweening): tweens that move their value from start to end over their duration on the stand-in
// clock (Time.deltaTime), after their delay, then fire OnComplete; a hidden "[DOTween]" object runs them each frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	/// <summary>
	/// Only two eases exist here. DOTween offers many more, and OutQuad is its default too.
	/// </summary>
	public enum Ease { Linear, OutQuad }

	public enum RotateMode { Fast }

	public abstract class Tween
	{
		// The object whose value it moves: once destroyed, the tween stops.
		internal Object target;
		internal float duration, delay, elapsed;
		internal Ease ease = Ease.OutQuad;
		internal TweenCallback onComplete;
		internal bool active = true, started;
		internal Action begin;
		internal Action<float> apply;

		// One frame: false once it has ended (completed, killed or its target destroyed).
		internal bool Advance(float deltaTime)
		{
			if (!active) return false;
			if (!ReferenceEquals(target, null) && target == null) { active = false; return false; }
			elapsed += deltaTime;
			if (elapsed < delay) return true;
			float t = duration <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / duration);
			Goto(t);
			if (t >= 1f) Finish();
			return active;
		}

		void Goto(float t)
		{
			if (!started) { started = true; begin?.Invoke(); }
			apply?.Invoke(Eased(t));
		}

		float Eased(float t)
		{
			if (ease == Ease.OutQuad) return -t * (t - 2f);
			return t;
		}

		internal void Kill(bool complete)
		{
			if (!active) return;
			if (complete)
			{
				Goto(1f);
				Finish();
			}
			active = false;
		}

		void Finish()
		{
			active = false;
			onComplete?.Invoke();
		}
	}

	public class Tweener : Tween
	{
		internal Tweener() { }
	}

	public sealed class Sequence : Tween
	{
		internal Sequence() { }
	}

	public static class DOTween
	{
		static DOTweenComponent runner;

		public static Sequence Sequence() { return Add(new Sequence()); }

		// Kills the running tweens of that target; how many.
		public static int Kill(object targetOrId, bool complete = false)
		{
			if (!runner) return 0;
			var killed = runner.tweens.FindAll(t => t.active && ReferenceEquals(t.target, targetOrId));
			foreach (var t in killed) t.Kill(complete);
			return killed.Count;
		}

		// A tween of a value: read at its start (after the delay), then set each frame until the end value.
		internal static Tweener To<T>(Object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
		{
			T startValue = default(T);
			var tween = new Tweener { target = target, duration = duration };
			tween.begin = () => startValue = getter();
			tween.apply = t => setter(lerp(startValue, endValue, t));
			return Add(tween);
		}

		static T Add<T>(T tween) where T : Tween
		{
			// Gone with its object (a Player.Reset() marks only the objects destroyed): a new one.
			if (!runner || !runner.gameObject)
			{
				var go = new GameObject("[DOTween]");
				Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<DOTweenComponent>();
			}
			runner.tweens.Add(tween);
			return tween;
		}
	}

	// The hidden runner: moves every tween by the frame's time.
	sealed class DOTweenComponent : MonoBehaviour
	{
		internal readonly List<Tween> tweens = new List<Tween>();

		void Update()
		{
			foreach (var tween in tweens.ToArray())
			{
				bool running = false;
				try { running = tween.Advance(Time.deltaTime); }
				catch (Exception e) { tween.active = false; Debug.LogException(e); }
				if (!running) tweens.Remove(tween);
			}
		}
	}
}
