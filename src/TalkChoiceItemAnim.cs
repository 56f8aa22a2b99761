/*
 * Forwards OnCallback, for example from an animation event, to the UnityEvent set in the
 * Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// アニメーションの再生が終わったらイベント
/// </summary>
public class TalkChoiceItemAnim : MonoBehaviour {

	[SerializeField] private UnityEvent callback;

	public void OnCallback() {
		callback.Invoke();
	}
}
