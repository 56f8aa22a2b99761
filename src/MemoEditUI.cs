/*
 * Runs the memo editing screen, used both to create a memo and to edit an existing one. The two
 * Open overloads load the due-date scrolls, the text and the due-date switch, then hide the list
 * screen through memoUI.IsOpen. The scrolls hold zero-based indices, which SaveMemo and OnBack
 * convert back to a year, month and day. Update mirrors the touch keyboard's text into memoText
 * every frame, and a tap that barely moves opens that keyboard. OnBack asks before discarding
 * changes, and SaveMemo writes through MemoIOSystem before closing.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// メモを入力する画面
public class MemoEditUI : MonoBehaviour {
    public MemoUI memoUI;
    public MemoUITweenManager UITweenManager;

    public VerticalScroll yearScroll; // 予定日年のスクロールビュー
    public VerticalScroll monthScroll; // 予定日月のスクロールビュー
    public VerticalScroll dayScroll; // 予定日日のスクロールビュー

    public GameObject innerLayout; // メモ内容のレイアウト
    public TextMeshProUGUI memoText; // メモ内容のテキスト
    public GameObject placeHolderText; // プレースホルダーテキスト

    public MemoEndDate endDate; // 予定日全体
    public GameObject backObject; // 戻るボタン

    MemoData memoData; // いま開いているメモ
    /// <summary>
    /// Stays the same for the whole edit session, so saving an existing memo reuses its ID and
    /// saving a new memo uses the Guid made in Open().
    /// </summary>
    Guid memoID = Guid.Empty; // いま開いているメモのID

    private readonly string[] YesNoDialogButtons = new[] { "はい", "いいえ" };
    private readonly string keyboardPlaceHolderText = "文字を入力してください";

    //テキスト入力の状態管理
    private TouchScreenKeyboard keyboard; //キーボード入力
    /// <summary>
    /// Set on pointer down and compared with the release position in OpenKeyboard, so a tap can be
    /// told apart from a drag.
    /// </summary>
    private Vector2 tapStart = Vector2.zero; //キーボード入力用タップ開始位置
    private bool wasPointerDown;
    /// <summary>
    /// Gates Escape handling and OnUpdateYearMonth, so they act only while this screen is shown.
    /// </summary>
    private bool isOpen;

    // メモを開く（編集モードで、メモの新規作成を想定）
    public void Open() {
        UITweenManager.OpenEdit();
        memoText
            .GetComponent<RectTransform>()
            .DOAnchorPosY(0, 0);

        // A null memoData marks a new memo, and OnBack then always asks for confirmation.
        memoData = null;
        //現在日付
        DateTime now = DateTimeEx.Now;
        // Scroll indices start at 0: year index = year − 2000, month and day index = value − 1, so
        // the 1st of a month is index 0.
        yearScroll.CenterContent = now.Year - 2000;
        monthScroll.CenterContent = now.Month - 1;
        dayScroll.CenterContent = now.Day - 1;
        int endDay = DateTime.DaysInMonth(now.Year, now.Month);
        // The day scroll gets as many entries as the current month has days, for example 30 for a
        // 30-day month.
        dayScroll.MaxContentCount = endDay;

        memoText.text = string.Empty;

        memoID = Guid.NewGuid();

        endDate.SwitchOff();

        isOpen = true;
        memoUI.IsOpen = false;
    }

    // メモを開く（編集モードで、既存のメモの編集時を想定）
    public void Open(MemoData memoData) {
        UITweenManager.OpenEdit();
        memoText
            .GetComponent<RectTransform>()
            .DOAnchorPosY(0, 0);

        this.memoData = memoData;
        //入力された日付
        yearScroll.CenterContent = memoData.endYear - 2000;
        monthScroll.CenterContent = memoData.endMonth - 1;
        dayScroll.CenterContent = memoData.endDay - 1;
        int endDay = DateTime.DaysInMonth(memoData.endYear, memoData.endMonth);
        dayScroll.MaxContentCount = endDay;

        memoText.text = memoData.memoText;
        memoID = memoData.ID;

        if (memoData.isEnableEndDate) {
            endDate.SwitchOn();
        }
        else {
            endDate.SwitchOff();
        }

        isOpen = true;
        memoUI.IsOpen = false;
    }

    public void OnBack() {
        if (keyboard != null) {
            //キーボードを閉じる
            keyboard.active = false;
            keyboard = null;
        }

        // A new memo always asks. An existing memo asks only if the selected date (indices
        // converted back as year+2000, month+1, day+1), the text or the due-date switch differs
        // from what was loaded.
        bool showDialog = false;
        if (memoData == null) {
            showDialog = true;
        }
        else if (memoData.endYear != yearScroll.CurrectContentNo + 2000 ||
            memoData.endMonth != monthScroll.CurrectContentNo + 1 ||
            memoData.endDay != dayScroll.CurrectContentNo + 1 ||
            memoData.memoText != memoText.text ||
            memoData.isEnableEndDate != endDate.IsEnableEndDate) {
            showDialog = true;
        }

        if (!showDialog) {
            UITweenManager.CloseEdit();

            isOpen = false;
            memoUI.IsOpen = true;
        }
        else {
            SingletonMono<DialogSystem>.Instance.Show(
                "編集内容を破棄して\n前の画面に戻ります\n本当によろしいですか？",
                YesNoDialogButtons,
                (i) => {
                    // Button index 0 is "はい", so only that answer discards and returns to the
                    // list. Any other answer leaves the editor open.
                    if (i == 0) {
                        UITweenManager.CloseEdit();

                        isOpen = false;
                        memoUI.IsOpen = true;
                    }
                },
                DialogSystem.Layout.Title);
        }
    }

    // メモを保存する
    public void SaveMemo() {
        // An empty memo is refused with a dialog and nothing is saved.
        if (memoText.text == string.Empty) {
            SingletonMono<DialogSystem>.Instance.Show(
                "メモが書かれていません\n",
                "OK",
                (i) => { },
                DialogSystem.Layout.Title);
            return;
        }

        MemoData memoData = new MemoData();
        // A new MemoData is built on each save, so the checked state is reset to false even when
        // an existing memo is edited.
        memoData.isChecked = false;
        memoData.isEnableEndDate = endDate.IsEnableEndDate;
        memoData.endYear = yearScroll.CurrectContentNo + 2000;
        memoData.endMonth = monthScroll.CurrectContentNo + 1;
        memoData.endDay = dayScroll.CurrectContentNo + 1;
        // The memo is filed under the tab currently selected in memoUI, converted back through the
        // tab order.
        memoData.tabIndex = memoUI.InverseConvertTabIndexWithTabOrder(memoUI.TabIndex);
        memoData.memoText = memoText.text;
        memoData.SetID(memoID);

        string id = Singleton<MemoIOSystem>.Instance.SaveMemo(memoData);

        // A null ID from SaveMemo is treated as a failed write. The editor stays open so the text
        // is not lost.
        if (id == null) {
            SingletonMono<DialogSystem>.Instance.Show(
                new[] { "メモの保存に失敗しました\n", "ストレージに十分な空き領域がない\n可能性があります。" },
                "OK",
                (i) => { },
                DialogSystem.Layout.TitleContent);
            return;
        }

        // Reloads the list so the saved memo shows before the editor closes.
        memoUI.LoadMemo();

        UITweenManager.CloseEdit();

        isOpen = false;
        memoUI.IsOpen = true;
    }

    public void Update() {
        if (InputSystem.GetEscapeDown()) {
            //戻るボタンを押した場合
            if (isOpen) {
                // Escape counts as Back only while this screen is open and backObject is the
                // raycast target.
                if (InputSystem.RaycastTarget(backObject)) {
                    OnBack();
                }
            }
        }

        if (keyboard != null) {
            //500文字以上入力されている場合、500文字までに抑える
            if (keyboard.text.Length > 500) {
                // Input is capped at 500 characters by cutting the keyboard's own text, so the cap
                // also holds in the keyboard.
                keyboard.text = keyboard.text.Substring(0, 500);
                keyboard.text = keyboard.text;
            }
            memoText.text = keyboard.text;

            // Forces the layout and text mesh to rebuild in the same frame, so the displayed text
            // size matches the newly mirrored text.
            LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(memoText.GetComponent<RectTransform>());
            memoText.ForceMeshUpdate();

            // When the user presses done, the yen-mark replacement is applied once and the
            // keyboard reference is dropped, so later frames stop overwriting memoText.
            if (keyboard.done) {
                //完了を押したとき
                memoText.text = UserInputName.ReplaceYenMark(memoText.text);
                keyboard = null;
            }
        }

        // The placeholder is visible only while the memo text is empty.
        if (memoText.text == string.Empty) {
            placeHolderText.SetActive(true);
        }
        else {
            placeHolderText.SetActive(false);
        }
    }

    public void PreOpenKeyboard(BaseEventData e) {
        wasPointerDown = true;
        tapStart = ((PointerEventData)e).position;
    }

    //メモのテキスト内容を変更した際に、キーボードを表示
    public void OpenKeyboard(BaseEventData e) {
        var tapEnd = ((PointerEventData)e).position;
        //タップした場合
        if (wasPointerDown) {
            // Opens the keyboard only if the pointer moved less than 30 units between down and up.
            // For example, down at (100,200) and up at (110,220) is about 22.4, so it counts as a
            // tap. wasPointerDown is cleared only when the keyboard opens.
            if ((tapEnd - tapStart).magnitude < 30) {
                wasPointerDown = false;
                keyboard = TouchScreenKeyboard.Open(memoText.text, TouchScreenKeyboardType.Default, false, true, false, false, keyboardPlaceHolderText);
            }
        }
    }

    /// <summary>
    /// Called when the year or month changes, to resize the day scroll to that month's day count.
    /// It is ignored while the screen is closed.
    /// </summary>
    public void OnUpdateYearMonth() {
        if (!isOpen) {
            return;
        }

        int year = yearScroll.CurrectContentNo + 2000;
        int month = monthScroll.CurrectContentNo + 1;
        int day = dayScroll.CurrectContentNo + 1;
        int endDay = DateTime.DaysInMonth(year, month);
        dayScroll.MaxContentCount = endDay;
    }
}
