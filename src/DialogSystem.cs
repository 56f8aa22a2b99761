/*
 * Creates a new dialog from the prefab for each Show call and stacks them, keeping a list of the
 * open ones. Each dialog's button handler first removes and destroys that dialog and then calls
 * the caller's callback with the button index, so a callback can safely open another dialog.
 * Cancel closes every open dialog without calling any callback. The overloads only wrap single
 * strings into arrays.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ダイアログシステム.
/// 表示中のダイアログの上に重ねて表示できます
/// </summary>
public class DialogSystem : SingletonMono<DialogSystem>
{
	/// <summary>
	/// ボタンが押された時.押されたボタンの番号
	/// </summary>
	public delegate void SelectCallback(int result);

	/// <summary>
	/// レイアウト
	/// </summary>
	public enum Layout
	{
		Title,
		TitleContent,
		TitleContentTips,
		SNS,
	}

	/// <summary>
	/// はい/いいえのボタン番号
	/// </summary>
	public enum YesNoSelect
	{
		YES,
		NO,
	}

	private const string DefaultButton = "OK";

	// ダイアログのプレハブ
	[SerializeField]
	private GameObject dialogPrefab;

	private List<DialogUI> dialogs = new List<DialogUI>();

	/// <summary>
	/// 表示中か
	/// </summary>
	public bool IsShowing { get { return dialogs.Count > 0; } }

	/// <summary>
	/// SNSのシェアをしたか
	/// </summary>
	public bool WasShared { get; set; }

	/// <summary>
	/// A single text defaults to the Title layout, while the array overloads default to
	/// TitleContent.
	/// </summary>
	public void Show(string text, string button = DefaultButton, SelectCallback cb = null, Layout layout = Layout.Title, int option = 0)
	{
		Show(new string[] { text }, new string[] { button }, cb, layout, option);
	}

	public void Show(string text, string[] buttons, SelectCallback cb = null, Layout layout = Layout.Title, int option = 0)
	{
		Show(new string[] { text }, buttons, cb, layout, option);
	}

	public void Show(string[] texts, string button, SelectCallback cb = null, Layout layout = Layout.TitleContent, int option = 0)
	{
		Show(texts, new string[] { button }, cb, layout, option);
	}

	/// <summary>
	/// 表示.ボタンを押すと閉じてコールバックします
	/// </summary>
	/// <param name="texts">タイトル、本文、補足</param>
	/// <param name="buttons">ボタンのテキスト</param>
	/// <param name="cb">押されたボタンの番号を受け取る</param>
	/// <param name="layout">レイアウト</param>
	/// <param name="option">表示オプション</param>
	public void Show(string[] texts, string[] buttons, SelectCallback cb = null, Layout layout = Layout.TitleContent, int option = 0)
	{
		var dialog = Instantiate(dialogPrefab, transform, false).GetComponent<DialogUI>();
		dialogs.Add(dialog);
		dialog.Initialize((v) =>
		{
			// The dialog is closed before the callback runs, so IsShowing already leaves it out
			// when the callback checks.
			Close(dialog);
			if (cb != null)
			{
				cb(v);
			}
		}, null);
		dialog.Show(texts, buttons, layout);
	}

	/// <summary>
	/// 選ばずに全て閉じる
	/// </summary>
	public void Cancel()
	{
		// A copy is iterated because Close removes entries from the list.
		foreach (var dialog in dialogs.ToArray())
		{
			Close(dialog);
		}
	}

	private void Close(DialogUI dialog)
	{
		dialogs.Remove(dialog);
		Destroy(dialog.gameObject);
	}
}
