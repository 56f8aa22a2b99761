/*
 * Calls a method after a delay in seconds by running a wait-then-call coroutine on a given
 * component.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// オブジェクトの便利関数
/// </summary>
public class ObjectUtil
{
	/// <summary>
	/// 指定秒後にメソッドを呼ぶ
	/// </summary>
	public static void CallMethodDelay(MonoBehaviour obj, float delay, Action method)
	{
		// If obj is destroyed or deactivated before the delay ends, method is never called.
		obj.StartCoroutine(Delay(delay, method));
	}

	private static IEnumerator Delay(float delay, Action method)
	{
		yield return new WaitForSeconds(delay);
		method();
	}
}
