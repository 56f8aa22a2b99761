/*
 * Shows or hides the bar depending on whether the save data's relation level has reached 1. While
 * shown, it counts down three hours from the user's StudyChangeTime every frame. During the
 * countdown it shows the remaining time, uses the deactive skins and ignores taps. Once the time
 * has passed it hides the time text, uses the "no" skins and accepts taps. A tap plays a one-time
 * tutorial talk before loading the Study scene, or loads the scene directly if that tutorial has
 * already played.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

/// <summary>
/// 進捗状況を表示するバー
/// </summary>
public class StudyBar : GameBarBase
{
    /// <summary>
    /// 時間表示の文字セパレーター
    /// </summary>
    const string SplitString = ":";

    /// <summary>
    /// 解放される段階
    /// </summary>
    const int UnlockLevel = 1;

    #region インスペクター変数

    /// <summary>
    /// 時間タグ表示テキスト
    /// </summary>
    [SerializeField]
    TextMeshProUGUI timeTagText = null;

    /// <summary>
    /// 残り時間表示テキスト
    /// </summary>
    [SerializeField]
    TextMeshProUGUI timeText = null;

    /// <summary>
    /// ボタン背景画像
    /// </summary>
    [SerializeField]
    SkinImage bgImage = null;

    /// <summary>
    /// タップ受け取りオブジェクト
    /// </summary>
    [SerializeField]
    Graphic rayreciever = null;

    #endregion

    /// <summary>
    /// 前回表示フラグ
    /// </summary>
    bool lastShow = false;

    /// <summary>
    ///  トーク管理
    /// </summary>
    [SerializeField]
    private TalkManager talkManager = null;

    /// <summary>
    /// トークコントローラー
    /// </summary>
    [SerializeField]
    private TalkController talkController = null;

    /// <summary>
    /// テキストスキン
    /// </summary>
    SkinColor[] textSkins = null;

    /// <summary>
    /// 同期起動
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // The text skins are collected once here, so skin components added under the background
        // later are not recoloured.
        textSkins = bgImage.GetComponentsInChildren<SkinColor>();

        //最初に表示状態を更新する
        lastShow = SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.RelationLevel >= UnlockLevel;
        // The initial state is applied unconditionally, because CheckUpdate only calls OnChange
        // when the level check differs from lastShow.
        OnChange(lastShow);
        CheckUpdate();
    }

    private void Update()
    {
        CheckUpdate();
    }

    /// <summary>
    /// 更新チェック
    /// </summary>
    private void CheckUpdate()
    {
        //表示ロック
        var nowState = SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.RelationLevel >= UnlockLevel;
        // OnChange runs only on a transition, for example when the relation level rises from 0 to
        // 1 during play, not on every frame.
        if (lastShow != nowState)
        {
            OnChange(nowState);
            lastShow = nowState;
        }

        //残り時間を確認して表示を更新する
        if (lastShow)
        {
            var myUserData = SingletonMono<SaveSystem>.Instance.SaveData.UserData;
            // The remaining time is negative or zero once three hours have passed since
            // StudyChangeTime.
            var remainTime = myUserData.StudyChangeTime.AddHours(3) - DateTimeEx.Now;
            bool canStudy = remainTime.Ticks <= 0;

            //すでに経過時間を過ぎている
            if (canStudy)
            {
                //時間をロックして表示

                timeTagText.enabled = false;
                timeText.enabled = false;

                //背景色ロック
                bgImage.Change(SkinInfo.Types.Image.Button_no_M);

                //テキストの色変更
                foreach (var one in textSkins)
                {
                    one.Change(SkinInfo.Types.Color.No_sub);
                }
            }
            else
            {
                //時間を表示

                timeTagText.enabled = true;
                timeText.enabled = true;

                // Adding one second makes the display round up. For example, 2:59:59.4 remaining
                // shows 03:00:00, and 0.4 seconds remaining shows 00:00:01 rather than 00:00:00.
                remainTime = remainTime.Add(new TimeSpan(0, 0, 1));
                // Any span of 100 hours or more is shown as the fixed text 99:99:99 instead of
                // being formatted.
                if (remainTime.TotalHours >= 100)
                {
                    timeText.text = "99:99:99";
                }
                else
                {
                    // Each field is padded to two digits, so 1 hour, 5 minutes and 3 seconds
                    // renders as 01:05:03.
                    timeText.text =
                        remainTime.Hours.ToString("D2") + SplitString +
                        remainTime.Minutes.ToString("D2") + SplitString +
                        remainTime.Seconds.ToString("D2");
                }

                //背景色アクティブ
                bgImage.Change(SkinInfo.Types.Image.deactive_M);

                //テキストの色変更
                foreach (var one in textSkins)
                {
                    one.Change(SkinInfo.Types.Color.Deactive_sub);
                }
            }

            //RayCasetの設定
            rayreciever.raycastTarget = canStudy;
        }
    }

    /// <summary>
    /// クリックアクション
    /// </summary>
    public void OnClick()
    {
        var myTutorialSystem = SingletonMono<TutorialSystem>.Instance;
        //チュートリアル未再生チェック
        if (!myTutorialSystem.ChekcTutorialEx(TutorialInfo.Ex.TutoEx.StudyBar))
        {
            //チュートリアル再生済み登録
            myTutorialSystem.PlayedTutorialEx(TutorialInfo.Ex.TutoEx.StudyBar);

            //再生
            talkManager.Play(CharaInfo.Talk.Identifier.TutorialEx, (int)TutorialInfo.Ex.TutoEx.StudyBar);

            //関数登録
            talkController.AddEndCallback(new TalkController.EndCallBack(GoStudy));
        }
        else
        {
            GoStudy();
        }
    }

    /// <summary>
    /// 授業に行く
    /// </summary>
    private void GoStudy()
    {
        var myScene = SingletonMono<SceneSystem>.Instance;
        // The scene is loaded by the name "Study" through the shared SceneSystem instance.
        myScene.Load(SceneSystem.Type.SCENE, "Study");
    }
}
