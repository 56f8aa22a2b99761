/*
 * Edits the three tab names and the order in which the tabs appear. The order is a permutation
 * kept as MemoUI.TabOrder, where each digit minus one is the value of that tab's dropdown.
 * LoadSetting copies the saved names and order into the fields, and changing one dropdown runs
 * SwapTabOrder. SwapTabOrder moves the displaced value to the other dropdown, recalculates the
 * order and runs EndEditSetting. EndEditSetting sets isChanged by comparing the fields with
 * SaveSystem. OnBack uses isChanged to decide whether to confirm a discard. SaveSetting writes
 * changes, refreshes the tabs in memoUI and closes, and OnReset restores the defaults through the
 * same steps.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MemoSettingUI : MonoBehaviour {
    public MemoUI memoUI;
    public MemoUITweenManager UITweenManager;

    public TMP_InputField tab1Text; // タブ 1 左端 のテキスト
    public TMP_InputField tab2Text; // タブ 2 真ん中 のテキスト
    public TMP_InputField tab3Text; // タブ 3 右端 のテキスト

    public TMP_Dropdown tab1Dropdown; // タブ 1 左端 のタブ切り替え用ドロップダウン
    public TMP_Dropdown tab2Dropdown; // タブ 2 真ん中 のタブ切り替え用ドロップダウン
    public TMP_Dropdown tab3Dropdown; // タブ 3 右端 のタブ切り替え用ドロップダウン

    public SoundSe changeOrderSE;
    public SoundSe openOrderSE;

    public GameObject backObject; // 戻るButton

    bool isChanged; // 変更があるか
    bool swappingTabOrder; // タブの順番を入れ替えている最中か
    /// <summary>
    /// Holds the order from before the latest dropdown change, which lets SwapTabOrder tell which
    /// dropdown the user just moved.
    /// </summary>
    MemoUI.TabOrder tabOrder; // いま現在のタブの順番

    /// <summary>
    /// Set after the first LoadSetting, so dropdown changes made while loading do not play the swap
    /// sound.
    /// </summary>
    bool isInitialized;
    private readonly string[] YesNoDialogButtons = new[] { "はい", "いいえ" };

    private bool isOpen;

    public void Open() {
        UITweenManager.OpenSetting();

        LoadSetting();

        isOpen = true;
        memoUI.IsOpen = false;
    }

    public void LoadSetting() {
        isChanged = false;

        tabOrder = (MemoUI.TabOrder)SingletonMono<SaveSystem>.Instance.SaveData.TabOrder;
        tab1Text.text = SingletonMono<SaveSystem>.Instance.SaveData.Tab1Name;
        tab2Text.text = SingletonMono<SaveSystem>.Instance.SaveData.Tab2Name;
        tab3Text.text = SingletonMono<SaveSystem>.Instance.SaveData.Tab3Name;

        // 入力値に応じて、ドロップダウンで表示するタブを切替える
        switch (tabOrder) {
            // Each digit of the enum name, minus one, is the value of that dropdown. For example,
            // _231 gives tab1 1, tab2 2 and tab3 0.
            case MemoUI.TabOrder._123:
                tab1Dropdown.value = 0;
                tab2Dropdown.value = 1;
                tab3Dropdown.value = 2;
                break;
            case MemoUI.TabOrder._132:
                tab1Dropdown.value = 0;
                tab2Dropdown.value = 2;
                tab3Dropdown.value = 1;
                break;
            case MemoUI.TabOrder._213:
                tab1Dropdown.value = 1;
                tab2Dropdown.value = 0;
                tab3Dropdown.value = 2;
                break;
            case MemoUI.TabOrder._231:
                tab1Dropdown.value = 1;
                tab2Dropdown.value = 2;
                tab3Dropdown.value = 0;
                break;
            case MemoUI.TabOrder._312:
                tab1Dropdown.value = 2;
                tab2Dropdown.value = 0;
                tab3Dropdown.value = 1;
                break;
            case MemoUI.TabOrder._321:
                tab1Dropdown.value = 2;
                tab2Dropdown.value = 1;
                tab3Dropdown.value = 0;
                break;
            default:
                break;
        }

        isInitialized = true;
    }

    // タブを入れ替える処理
    public void SwapTabOrder() {
        // The sound plays before the reentry check, so a nested call still plays it.
        if (isInitialized) {
            changeOrderSE.Play();
        }

        // 高速な入力をはじく
        if (swappingTabOrder) {
            return;
        }
        swappingTabOrder = true;

        // Rebuilds the dropdown values for the previous order, using the same mapping as
        // LoadSetting.
        int tab1Value = 0;
        int tab2Value = 1;
        int tab3Value = 2;
        switch (tabOrder) {
            case MemoUI.TabOrder._123:
                tab1Value = 0;
                tab2Value = 1;
                tab3Value = 2;
                break;
            case MemoUI.TabOrder._132:
                tab1Value = 0;
                tab2Value = 2;
                tab3Value = 1;
                break;
            case MemoUI.TabOrder._213:
                tab1Value = 1;
                tab2Value = 0;
                tab3Value = 2;
                break;
            case MemoUI.TabOrder._231:
                tab1Value = 1;
                tab2Value = 2;
                tab3Value = 0;
                break;
            case MemoUI.TabOrder._312:
                tab1Value = 2;
                tab2Value = 0;
                tab3Value = 1;
                break;
            case MemoUI.TabOrder._321:
                tab1Value = 2;
                tab2Value = 1;
                tab3Value = 0;
                break;
            default:
                break;
        }

        // 入れ替えの際に、どの要素が入れ替わるのかを調べる
        if (tab1Dropdown.value != tab1Value) {
            if (tab1Dropdown.value == tab2Value) {
                tab2Dropdown.value = tab1Value;
            }
            else if (tab1Dropdown.value == tab3Value) {
                tab3Dropdown.value = tab1Value;
            }
        }
        else if (tab2Dropdown.value != tab2Value) {
            if (tab2Dropdown.value == tab1Value) {
                tab1Dropdown.value = tab2Value;
            }
            else if (tab2Dropdown.value == tab3Value) {
                tab3Dropdown.value = tab2Value;
            }
        }
        else if (tab3Dropdown.value != tab3Value) {
            if (tab3Dropdown.value == tab1Value) {
                tab1Dropdown.value = tab3Value;
            }
            else if (tab3Dropdown.value == tab2Value) {
                tab2Dropdown.value = tab3Value;
            }
        }

        // タブの順番を計算する
        CalculateTabOrder();

        EndEditSetting();

        swappingTabOrder = false;
    }

    // ドロップダウンの値からタブの順番を計算する
    public void CalculateTabOrder() {
        // Only the first two dropdowns are read because the third is implied. If no branch
        // matches, as with duplicate values, tabOrder keeps its previous value.
        if (tab1Dropdown.value == 0) {
            if (tab2Dropdown.value == 1) {
                // 左、真ん中、右
                tabOrder = MemoUI.TabOrder._123;
            }
            else if (tab2Dropdown.value == 2) {
                // 左、右、真ん中
                tabOrder = MemoUI.TabOrder._132;
            }
        }
        else if (tab1Dropdown.value == 1) {
            if (tab2Dropdown.value == 0) {
                // 真ん中、左、右
                tabOrder = MemoUI.TabOrder._213;
            }
            else if (tab2Dropdown.value == 2) {
                // 真ん中、右、左
                tabOrder = MemoUI.TabOrder._231;
            }
        }
        else if (tab1Dropdown.value == 2) {
            if (tab2Dropdown.value == 0) {
                // 右、左、真ん中
                tabOrder = MemoUI.TabOrder._312;
            }
            else if (tab2Dropdown.value == 1) {
                // 右、真ん中、左
                tabOrder = MemoUI.TabOrder._321;
            }
        }
    }

    // 編集が終わった際に実行される処理
    public void EndEditSetting() {
        tab1Text.text = UserInputName.ReplaceYenMark(tab1Text.text);
        tab2Text.text = UserInputName.ReplaceYenMark(tab2Text.text);
        tab3Text.text = UserInputName.ReplaceYenMark(tab3Text.text);

        // isChanged is true only when a cleaned-up name or the order differs from the stored data,
        // so editing something back to its stored value clears it again.
        if (SingletonMono<SaveSystem>.Instance.SaveData.Tab1Name != tab1Text.text ||
            SingletonMono<SaveSystem>.Instance.SaveData.Tab2Name != tab2Text.text ||
            SingletonMono<SaveSystem>.Instance.SaveData.Tab3Name != tab3Text.text ||
            SingletonMono<SaveSystem>.Instance.SaveData.TabOrder != (int)tabOrder) {
            isChanged = true;
        }
        else {
            isChanged = false;
        }
    }

    private void Update() {
        if (InputSystem.GetEscapeDown()) {
            //戻るボタンを押した場合
            if (isOpen) {
                if (InputSystem.RaycastTarget(backObject)) {
                    OnBack();
                }
            }
        }
    }

    public void OnBack() {
        // Without changes the screen closes at once. With changes it closes only if the user
        // answers "はい" (index 0).
        if (!isChanged) {
            UITweenManager.CloseSetting();

            isOpen = false;
            memoUI.IsOpen = true;
        }
        else {
            SingletonMono<DialogSystem>.Instance.Show(
            "編集内容を破棄して\n前の画面に戻ります\n本当によろしいですか？",
            YesNoDialogButtons,
            (i) => {
                if (i == 0) {
                    UITweenManager.CloseSetting();

                    isOpen = false;
                    memoUI.IsOpen = true;
                }
            },
            DialogSystem.Layout.Title);
        }
    }

    // 初期設定に戻す
    public void OnReset() {
        SingletonMono<DialogSystem>.Instance.Show(
            "編集内容を破棄して\n初期設定に戻します\n本当によろしいですか？",
            YesNoDialogButtons,
            (i) => {
                if (i == 0) {
                    // Writes the defaults (order 0 and the initial names) straight to storage.
                    // LoadSetting then clears isChanged, so SaveSetting only refreshes the tabs
                    // and closes.
                    SingletonMono<SaveSystem>.Instance.SaveData.TabOrder = 0;
                    SingletonMono<SaveSystem>.Instance.SaveData.Tab1Name = MemoSettings.tab1NameInitialValue;
                    SingletonMono<SaveSystem>.Instance.SaveData.Tab2Name = MemoSettings.tab2NameInitialValue;
                    SingletonMono<SaveSystem>.Instance.SaveData.Tab3Name = MemoSettings.tab3NameInitialValue;
                    SingletonMono<SaveSystem>.Instance.Save();
                    LoadSetting();
                    SaveSetting();
                }
            },
            DialogSystem.Layout.Title);
    }

    public void SaveSetting() {
        // The order is written whenever anything changed. An empty name field keeps the stored
        // name rather than saving a blank.
        if (isChanged) {
            SingletonMono<SaveSystem>.Instance.SaveData.TabOrder = (int)tabOrder;
            if (tab1Text.text != string.Empty) {
                SingletonMono<SaveSystem>.Instance.SaveData.Tab1Name = tab1Text.text;
            }
            if (tab2Text.text != string.Empty) {
                SingletonMono<SaveSystem>.Instance.SaveData.Tab2Name = tab2Text.text;
            }
            if (tab3Text.text != string.Empty) {
                SingletonMono<SaveSystem>.Instance.SaveData.Tab3Name = tab3Text.text;
            }
            SingletonMono<SaveSystem>.Instance.Save();
        }

        // The tabs are reloaded and the screen closed even when nothing was saved.
        memoUI.LoadTab();

        UITweenManager.CloseSetting();

        isOpen = false;
        memoUI.IsOpen = true;
    }
}
