/*
 * Plays home directions one at a time from a static queue, so directions added before this scene
 * exists still run once it updates. Each frame it either starts the next queued direction with the
 * scene's HomeData, or updates the current one and ends it when Update returns false. A direction
 * begins on one frame and gets its first Update on the next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ホームの演出を順番に再生します.
/// 演出はシーンを跨いで予約できます（勉強の結果など）
/// </summary>
public class HomeDirector : MonoBehaviour
{
	private static Queue<HomeDirectionBase> directions = new Queue<HomeDirectionBase>();

	[SerializeField]
	private HomeData data;

	private HomeDirectionBase current;
	private Action lastCallback;

	/// <summary>
	/// 演出中か、待っている演出があるか
	/// </summary>
	public bool IsPlaying { get { return current != null || directions.Count > 0; } }

	/// <summary>
	/// 演出を予約
	/// </summary>
	public static void Add(HomeDirectionBase direction)
	{
		directions.Enqueue(direction);
	}

	/// <summary>
	/// 最後の演出が終わった時に呼ぶ.演出が無ければすぐ呼ぶ
	/// </summary>
	public void AddCallbackToLastDirection(Action cb)
	{
		if (IsPlaying)
		{
			// Callbacks stack into one multicast delegate and all run when the last direction
			// ends.
			lastCallback += cb;
		}
		else
		{
			cb();
		}
	}

	/// <summary>
	/// 今の演出がその型か
	/// </summary>
	public bool CheckCurrentDirection(Type type)
	{
		return current != null && current.GetType() == type;
	}

	private void Update()
	{
		if (current == null && directions.Count > 0)
		{
			current = directions.Dequeue();
			current.Data = data;
			current.Begin();
		}
		else if (current != null && !current.Update())
		{
			current.End();
			current = null;
			if (directions.Count == 0 && lastCallback != null)
			{
				// Cleared before invoking, so a callback that registers another one doesn't lose
				// it.
				var cb = lastCallback;
				lastCallback = null;
				cb();
			}
		}
	}
}
