/*
 * After loading, sets up the memo UI on its first tab, then runs any action stored under
 * "AddMemoByConcierge", so that action works on a ready UI.
 */
using System;
using UnityEngine;

/// <summary>
/// メモのシーン
/// </summary>
public class MemoScene : SceneBase
{
	public MemoUI memoUI;

	public override void OnLoadEnd()
	{
		base.OnLoadEnd();
		memoUI.Init();
		memoUI.SelectTab(0);

		// コンシェルジュからメモの作成を頼まれていたら実行する
		Action action = Singleton<ActionStoreSystem>.Instance.PopAction("AddMemoByConcierge");
		if (action != null)
		{
			action();
		}
	}

	/// <summary>
	/// 指定したタブ（保存上のタブ番号）でメモの作成画面を開く
	/// </summary>
	public void SetAddMemoUI(int tabIndex)
	{
		// The saved tab number is first converted to its position in the current tab order.
		memoUI.SelectTab(memoUI.ConvertTabIndexWithTabOrder(tabIndex));
		memoUI.OnAdd();
	}
}
