/*
 * Shows one of two fixed tip dialogs, chosen by Tag, each a title and body with a single OK
 * button. The close action given to Initialize receives the dialog's result, if one was given.
 */
using System;
using UnityEngine;

/// <summary>
/// ホームのヒント（寝る前、セイの目覚め）
/// </summary>
public class HomeTips : MonoBehaviour
{
	public enum Tag
	{
		BeforeSleep,
		SeiAwake,
	}

	private static readonly string[][] Texts = {
		new string[] { "おやすみ前に", "スマホを伏せて置くと画面が消えて\nセイも一緒に眠ります。\nアラームの時間になったら起こしてくれます。" },
		new string[] { "セイが目覚めました", "セイが目を覚ましたようです。\n話しかけてみましょう。" },
	};

	[SerializeField]
	private DialogUI dialog;

	private Action<int> onClose;

	public void Initialize(Action<int> onClose, object arg)
	{
		this.onClose = onClose;
	}

	public void Show(Tag tag)
	{
		dialog.Initialize((v) =>
		{
			if (onClose != null)
			{
				onClose(v);
			}
		}, null);
		// The tag's int value indexes Texts, so the rows must stay in enum order.
		dialog.Show(Texts[(int)tag], new string[] { "OK" });
	}

	public void Disable()
	{
		dialog.gameObject.SetActive(false);
	}
}
