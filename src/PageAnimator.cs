/*
 * Shows and hides a page by writing a fade type and an on/off flag into an Animator, whose
 * controller picks the clip.
 */
using UnityEngine;

// ページアニメーションインターフェース
public class PageAnimator : MonoBehaviour
{
	public enum FadeType	// アニメーションの種類
	{
		Immidiate = 0,		// 即時On,Off
		SlideLeft,			// 左側からスライドしてOn
		SlideRight,			// 右側からスライドしてOn
		SlideUp,			// 上側からスライドしてOn
		SlideDown,			// 下側からスライドしてOn
	}

	/// <summary>
	/// These must match the parameter names in the Animator controller.
	/// </summary>
	private const string ParamTypeName = "IsType";
	private const string ParamEnableName = "IsEnable";
	[SerializeField] private Animator animator;	// アニメーター

	// アニメーション開始（アクティブ化）
	public virtual Animator Enable(FadeType type)
	{
		// Both Enable and Disable return the Animator so callers can follow the playing state.
		animator.SetInteger(ParamTypeName, (int)type);
		animator.SetBool(ParamEnableName, true);

		return animator;
	}

	// アニメーション開始（非アクティブ化）
	public virtual Animator Disable(FadeType type)
	{
		animator.SetInteger(ParamTypeName, (int)type);
		animator.SetBool(ParamEnableName, false);

		return animator;
	}
}
