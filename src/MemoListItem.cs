/*
 * Shows one memo in a tab list. Init takes a MemoData, wires clicks to the editor and to deletion,
 * and shows either the due-date layout (date, weekday, days left) or the plain one.
 * OnChangeChecked saves every check-state change right away through MemoIOSystem and switches the
 * delete button and background. The sounds for check changes are held back until Init has
 * finished.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// タブ内のメモを一つ一つ管理している。
public class MemoListItem : MonoBehaviour {
    public Toggle checkBox; // チェックボックス

    public TextMeshProUGUI nameText; // メモ名
    public TextMeshProUGUI endDateText1; // 予定日 〇年〇月〇日
    public TextMeshProUGUI endDateText2; // 予定日 〇年〇月〇日
    public TextMeshProUGUI endDateText3; //予定日 (〇)

    public TextMeshProUGUI remainingDaysText; // あと〇日

    public GameObject checkedButton; // チェックボタン

    public GameObject hasEndDateImage;// 予定日があるときの背景
    public GameObject noEndDateImage;// 予定日がないときの背景

    public GameObject underbar; // 予定日が残り0日（本日まで）のときの下線

    public SoundSe checkedSE; // チェック時の音
    public SoundSe uncheckedSE; // チェック外しの音

    MemoData memoData; // このメモに対応するメモのデータ

    /// <summary>
    /// False while Init runs, so any OnChangeChecked call triggered by setting checkBox.isOn during
    /// Init saves the value without playing a sound.
    /// </summary>
    bool isInitialized;

    public void Init(MemoData memoData, MemoUI memoUI, MemoEditUI memoEditUI) {
        this.memoData = memoData;

        // Every optional element starts hidden, and the code below turns on only the ones this
        // memo needs.
        checkedButton.SetActive(false);
        hasEndDateImage.SetActive(false);
        noEndDateImage.SetActive(false);
        endDateText1.gameObject.SetActive(false);
        endDateText2.gameObject.SetActive(false);
        endDateText3.gameObject.SetActive(false);
        underbar.SetActive(false);

        GetComponent<Button>().onClick.AddListener(() => {
            memoEditUI.Open(this.memoData);
        });

        //表示設定
        checkBox.isOn = memoData.isChecked;
        checkBox.onValueChanged.AddListener((isOn) => {
            memoUI.CheckIsChecked();
        });
        // The delete button is shown only for checked memos, and pressing it passes this memo to
        // memoUI.OnDelete.
        checkedButton.SetActive(memoData.isChecked);
        checkedButton.GetComponent<Button>().onClick.AddListener(() => {
            memoUI.OnDelete(this.memoData);
        });

        //メモの名前部分を格納
        StringReader reader = new StringReader(memoData.memoText);
        // Only the first line of the memo text is used as its title.
        string memoName = reader.ReadLine();

        nameText.text = memoName;

        //予定日があるとき
        if (memoData.isEnableEndDate) {
            //表示設定
            endDateText1.gameObject.SetActive(true);
            endDateText2.gameObject.SetActive(true);
            endDateText3.gameObject.SetActive(true);

            //予定日 〇年〇月〇日
            endDateText2.text = memoData.endYear.ToString() + "/" + memoData.endMonth + "/" + memoData.endDay;

            //DateTime型に変換
            DateTime endDay = new DateTime(memoData.endYear, memoData.endMonth, memoData.endDay);
            //予定日 (〇)
            string dayOfTheWeek = string.Empty;
            switch (endDay.DayOfWeek) {
                case System.DayOfWeek.Sunday:
                    dayOfTheWeek = "日";
                    break;
                case System.DayOfWeek.Monday:
                    dayOfTheWeek = "月";
                    break;
                case System.DayOfWeek.Tuesday:
                    dayOfTheWeek = "火";
                    break;
                case System.DayOfWeek.Wednesday:
                    dayOfTheWeek = "水";
                    break;
                case System.DayOfWeek.Thursday:
                    dayOfTheWeek = "木";
                    break;
                case System.DayOfWeek.Friday:
                    dayOfTheWeek = "金";
                    break;
                case System.DayOfWeek.Saturday:
                    dayOfTheWeek = "土";
                    break;
                default:
                    break;
            }

            endDateText3.text = "(" + dayOfTheWeek + ")";

            //あと〇日を求める、1日単位
            //現在日付
            DateTime now = DateTimeEx.Now;

            //現在日時の時刻を切り捨て、日付単位で差を求める
            TimeSpan ts = endDay - new DateTime(now.Year, now.Month, now.Day);
            // Both dates are at midnight, so TotalDays is a whole number of days from today to the
            // due date.
            double dday = ts.TotalDays;
            //予定日がすぎている場合
            if (dday < 0) {
                remainingDaysText.text = "0";
                underbar.SetActive(true);
            }
            //予定日まで7日以内の場合
            else if (dday <= 6) {
                // The count includes today: a memo due today shows "1", and one due in 6 days
                // shows "7". Anything further away shows "7+".
                remainingDaysText.text = ((int)dday + 1).ToString();
            }
            else {
                remainingDaysText.text = "7+";
            }

            //背景を切替
            hasEndDateImage.SetActive(!memoData.isChecked);
        }
        //予定日がないとき
        else {
            noEndDateImage.SetActive(!memoData.isChecked);
        }

        isInitialized = true;
    }

    /// <summary>
    /// Changes are saved at once, so the check state survives without a separate save step.
    /// </summary>
    public void OnChangeChecked(bool isChecked) {
        memoData.isChecked = isChecked;

        Singleton<MemoIOSystem>.Instance.SaveMemo(memoData);

        checkedButton.SetActive(memoData.isChecked);

        if (isInitialized) {
            if (isChecked) {
                checkedSE.Play();
            }
            else {
                uncheckedSE.Play();
            }
        }

        //予定日がある場合
        if (memoData.isEnableEndDate) {
            hasEndDateImage.SetActive(!memoData.isChecked);
        }
        else {
            noEndDateImage.SetActive(!memoData.isChecked);
        }
    }
}
