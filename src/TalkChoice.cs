/*
 * Shows up to five choice buttons, built once in Awake from a prefab, and reports the pick to
 * callbacks. Play fills the buttons and positions the panel. A button press reaches OnChoice and
 * Off closes the panel from outside; both collect the button values, turn the buttons off, and
 * pass the values to Callback. Each callback fires once and is cleared before it runs.
 */
using UnityEngine;

public class TalkChoice : MonoBehaviour {
	public const int ChoiceMax = 5;

	[SerializeField] private Canvas canvas;
	[SerializeField] private GameObject itemPrefab;
	[SerializeField] private Transform itemParent;

    TalkChoiceItem[] items;
	bool noWait = false;

	/// <summary>選択肢コールバック</summary>
	public delegate void ChoiceCalBack(string value);
	private event ChoiceCalBack choiceCB;
	public delegate void ChoiceIdxCalBack(int idx);
	private event ChoiceIdxCalBack choiceIdxCB;

	private Vector2 initialPosition = Vector2.zero;

	public bool IsOn {
		get { return gameObject.activeSelf; }
	}

	/// <summary>
	/// 起動
	/// </summary>
	private void Awake() {
		items = new TalkChoiceItem[ChoiceMax];
        for (int i = 0; i < ChoiceMax; i++) {
			items[i] = Instantiate(itemPrefab, itemParent, false).GetComponent<TalkChoiceItem>();
        }
		foreach (var item in items)
			item.Init(OnChoice);
		initialPosition = GetComponent<RectTransform>().anchoredPosition;

		// Starts hidden; no callbacks are registered yet, so Callback invokes none.
		Off();
	}

	/// <summary>
	/// 選択肢を提示して待機
	/// </summary>
	/// <param name="texts">ボタンの表示文字列</param>
	/// <param name="values">結果格納</param>
	/// <param name="choiceCB">結果取得時に呼ばれる</param>
	/// <param name="noWait">選択後の演出待ちを行わない</param>
	public void Play(string[] texts, string[] values, ChoiceCalBack choiceCB, bool noWait = false, bool adjustByText = false) {
		int max = Mathf.Min(texts.Length, values.Length);
		// Callbacks are combined with +=, and Callback clears them, so each Play pairs with one
		// answer.
		this.choiceCB += choiceCB;
		this.noWait = noWait;

		foreach( var item in items ) {
			item.Reset();
		}
		for (int i = 0; i < max; i++) {
			items[i].On(texts[i], i, values[i]);
        }
		var rectTransform = GetComponent<RectTransform>();
		var position = initialPosition;
		// A full set of five raises the panel by 100 units; the test uses the texts' length, not
		// max.
		if (texts.Length == ChoiceMax) {
			position.y += 100f;
		}
		if (adjustByText) {
			var maxLength = 0;
			foreach (string text in texts) {
				if (maxLength < text.Length) maxLength = text.Length;
			}
			// Example: a 1080 px screen at scale 1 with a longest text of 10 characters shifts by
			// 540 - 320 - 20 = 200.
			position.x += (Screen.width / canvas.scaleFactor * 0.5f) - (32f * maxLength) + -20f;
		}
		rectTransform.anchoredPosition = position;

	}

	/// <summary>
	/// 外部から選択肢を終了する
	/// </summary>
	public void Off() {
		var itemValues = new string[items.Length];
		for (int i = 0, iMax = itemValues.Length; i < iMax; ++i)
			itemValues[i] = items[i].Value;

		foreach( var item in items )
			item.Off(-1);
		// Index -1 sends an empty string to choiceCB and -1 to the index callback.
		Callback(-1, itemValues);
	}

	/// <summary>
	/// 選択された
	/// </summary>
	/// <param name="idx"></param>
	public void OnChoice(int idx) {
		var itemValues = new string[items.Length];
		for (int i = 0, iMax = itemValues.Length; i < iMax; ++i)
			itemValues[i] = items[i].Value;

		foreach ( var item in items )
			item.Off(noWait ? -1 : idx);	// noWaitの時は非選択扱いで無効を呼ぶ
		Callback(idx, itemValues);
	}

	private void Callback(int idx, string[] itemValues) {
		// The fields are cleared before invoking, so a callback that calls Play again keeps its
		// newly added callback.
		var tempCB = choiceCB;
		var tempIdxCB = choiceIdxCB;
		if (choiceCB != null) {
			choiceCB = null;
			tempCB(idx >= 0 ? itemValues[idx] : string.Empty);
		}
		if (choiceIdxCB != null) {
			choiceIdxCB = null;
			if (tempIdxCB != null)
				tempIdxCB(idx);
		}
	}

	public void AddCallback(ChoiceIdxCalBack cb)
	{
		choiceIdxCB += cb;
	}
}
