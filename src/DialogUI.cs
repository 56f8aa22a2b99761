/*
 * Fills one dialog. Show sets up to three texts in title, content and tips order and hides the
 * unused fields. It then destroys the buttons from an earlier Show and clones the hidden button
 * template once per label, each clone reporting its own index. A press hides the dialog before
 * calling onSelect, and hiding runs OnDisable, which calls onDisable if one was given. The SNS
 * layout adds one share button per media value after the regular buttons, and these share without
 * closing the dialog.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ダイアログの表示.
/// テキスト（タイトル、本文、補足）とボタンを並べ、押されたボタンの番号を返します
/// </summary>
public class DialogUI : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI titleText;
	[SerializeField]
	private TextMeshProUGUI contentText;
	[SerializeField]
	private TextMeshProUGUI tipsText;
	// ボタンの雛形
	[SerializeField]
	private Button buttonPrefab;

	private static readonly string[] ShareHashTags = { "#MakeS" };

	private DialogSystem.SelectCallback onSelect;
	private Action onDisable;
	private List<Button> buttons = new List<Button>();

	private void Awake()
	{
		// The template stays hidden; each clone is switched on explicitly.
		buttonPrefab.gameObject.SetActive(false);
		// The dialog starts hidden until Show is called.
		gameObject.SetActive(false);
	}

	private void OnDisable()
	{
		if (onDisable != null)
		{
			onDisable();
		}
	}

	public void Initialize(DialogSystem.SelectCallback onSelect, Action onDisable)
	{
		this.onSelect = onSelect;
		this.onDisable = onDisable;
	}

	public void Show(string[] texts, string[] buttonTexts, DialogSystem.Layout layout = DialogSystem.Layout.TitleContent)
	{
		gameObject.SetActive(true);
		TextMeshProUGUI[] fields = { titleText, contentText, tipsText };
		for (int i = 0; i < fields.Length; i++)
		{
			// With two texts, the title and content are shown and the tips field is hidden and
			// blanked; a fourth text or more is ignored.
			fields[i].gameObject.SetActive(i < texts.Length);
			fields[i].text = i < texts.Length ? texts[i] : string.Empty;
		}

		foreach (var button in buttons)
		{
			Destroy(button.gameObject);
		}
		buttons.Clear();
		for (int i = 0; i < buttonTexts.Length; i++)
		{
			var button = Instantiate(buttonPrefab, buttonPrefab.transform.parent, false);
			button.gameObject.SetActive(true);
			button.GetComponentInChildren<TextMeshProUGUI>().text = buttonTexts[i];
			// A copy is needed because a for-loop variable is shared by every iteration; without
			// it, every button would report buttonTexts.Length.
			int no = i;
			button.onClick.AddListener(() => OnSelect(no));
			buttons.Add(button);
		}

		// SNSレイアウトはシェアボタンを並べる（ダイアログは閉じない）
		if (layout == DialogSystem.Layout.SNS)
		{
			foreach (SNSSystem.Media media in Enum.GetValues(typeof(SNSSystem.Media)))
			{
				var button = Instantiate(buttonPrefab, buttonPrefab.transform.parent, false);
				button.gameObject.SetActive(true);
				button.GetComponentInChildren<TextMeshProUGUI>().text = media.ToString();
				// A foreach variable is fresh on each iteration, so each button keeps its own
				// media.
				button.onClick.AddListener(() => Share(media));
				buttons.Add(button);
			}
		}
	}

	// 最後に保存した写真をシェアする
	private void Share(SNSSystem.Media media)
	{
		var list = SingletonMono<SaveSystem>.Instance.SaveData.SavedImageFilePathList;
		// The last saved path is taken as the latest photo and is appended directly to
		// persistentDataPath, with no separator added.
		string imagePath = Application.persistentDataPath + list[list.Count - 1];
		SingletonMono<SNSSystem>.Instance.Share(media, string.Empty, ShareHashTags, imagePath, success =>
		{
			if (success)
			{
				// The shared flag is set only when the share reports success.
				SingletonMono<DialogSystem>.Instance.WasShared = true;
			}
		});
	}

	private void OnSelect(int no)
	{
		// The dialog is hidden first, so OnDisable runs before onSelect.
		gameObject.SetActive(false);
		if (onSelect != null)
		{
			onSelect(no);
		}
	}
}
