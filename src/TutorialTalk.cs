/*
 * Runs the scripted tutorial conversation as a state machine in which each entry plays one talk
 * line and chains the next step. Awake registers an entry action for each TutorialSystem.TutoState
 * handled here, Update ticks the machine, and TalkStart pushes the saved progress state into it.
 * Each step plays a KeyNo line through talkManager and continues through the Play completion
 * callback, a talkController end callback or a choice callback. Most chains end in GoTutorial,
 * which hands the next state to the TutorialSystem singleton, or in a scene load.
 */
using UnityEngine;
using System;
using static CharaInfo.Talk;
using System.Collections.Generic;

public class TutorialTalk : MonoBehaviour
{ 
    /// <summary>
    /// Members are cast to int and used as talk keys, so their values are positional from TUTORIAL_
    /// = 0 and inserting or reordering one shifts every key after it; for example WORKER_ is 3 and
    /// STUDENT_ is 5.
    /// </summary>
    public enum KeyNo 
    {
        TUTORIAL_=0,                // チュートリアル０
        TUTORIALBGM_,               // チュートリアル１
        TUTOINFO_,                  // 職業選択
        WORKER_,                    // 会社員
        HOMEMAKER_,                 // 主婦
        STUDENT_,                   // 学生
        OTHER_,                     // その他
        QUESTION_,                  // セイについて
        QUESTIONINFO_,              // セイについて
        QUESTIONMakeS_,             // MakeSって何の略？
        QUESTIONTALK_,              // 話すの上手だね
        QUESTIONOK_,                // 大丈夫
        QUESTIONagain_,             // 質問
        ALARMSET_,                  // アラーム設定
        ALARMSETOK_,                // アラーム設定にしたよ
        ALARMSETNO_,                // アラーム設定しなかったよ
        ALARMSETBar_,               // バー説明
        NOTUSED_,                   // アラーム説明
        CALENDAR_,                  // カレンダー
        INFIRST_,                   // メモ説明
        REMINDER_,                  // メモ
        HAIR_,                      // 髪の毛
        CLOSET_,                    // クローゼット
        CLOSETAF_,                  // クローゼット後
        UPDATEERROR_,               // ｱｯﾌﾟﾃﾞｰﾄｴﾗｰ
        UPDATEERRORBGM_,            // ｱｯﾌﾟﾃﾞｰﾄｴﾗｰBGM
        UPDATEERRORNoisePlay_,      // ｱｯﾌﾟﾃﾞｰﾄｴﾗｰ演出Start
        UPDATEERRORNoiseStop_,      // ｱｯﾌﾟﾃﾞｰﾄｴﾗｰ演出Stop
        REBOOT_,                    // 一連終了
        FREETALK0_,                 // タップ時０
        FREETALK1_,                 // タップ時１
        FREETALK2_,                 // タップ時２
        FREETALK3_,                 // タップ時３
        EXTENSION_,                 // 拡張パック
        EXTENSIONprompt_,           // 拡張パックプロンプト
        EXTENSIONexe_,              // 拡張やった！
        SHOPaf_,                    // クローゼット後
        End,
    }

    /// <summary>
    /// These values are matched against the int stored in UserData.Job in JobInfo, and any other
    /// value plays the Other line.
    /// </summary>
    private enum Job
    {
        OfficeWorker = 0,
        HomeMaker = 1,
        Student = 2, 
        Other = 3,
    }

    [SerializeField]
    private SoundBgm[] soundBgm = default;

    [SerializeField]
    private SoundSe soundSE = default;

    [SerializeField]
    private TalkManager talkManager = default;

    [SerializeField]
    private TalkController talkController = default;

    [SerializeField]
    private TalkChoice talkChoice = default;

    [SerializeField]
    private TutorialUI tutorialUI = default;

    [SerializeField]
    private TutorialBar tutorialBar = default;

    [SerializeField]
    private TutorialCharacter tutorialCharacter = default;

    /// <summary>
    /// Order matters: QuestionSei matches the chosen command by index, and only index 3 leaves the
    /// question loop, while indices 0 to 2 return to the choice.
    /// </summary>
    public string[] selectionQuestion = { "セイについて"
                                           ,"MakeSって何の略？"
                                           ,"話すの上手だね"
                                           ,"大丈夫"
                                         };
    public string[] selectionCalendar = { "見てみたい"
                                          ,"今はないかな"
                                        };
    public string[] selectionMemo = { "気になる"
                                      ,"あとで見てみる"
                                    };

    /// <summary>
    /// Only entry actions are registered, with null update and exit slots for every state, so all
    /// progress comes from talk callbacks rather than per-frame work.
    /// </summary>
    Fsm<TutorialSystem.TutoState> fsm = new Fsm<TutorialSystem.TutoState>();

    Action[] entryArray;
    Action[] updateArray;

    int tutorialState;  
    /// <summary>
    /// Holds the last question chosen, which QuestionChoice removes from questionList before
    /// offering the rest; it starts null, so the first removal finds nothing and all four are
    /// offered.
    /// </summary>
    string choiceCommand;
    /// <summary>
    /// Unlock keys passed to the product data by HairSelected, one for each hair choice.
    /// </summary>
    readonly int hairBlack = 12010;
    readonly int hairWhite = 12020;

    /// <summary>
    /// Working copy of selectionQuestion that loses each question once it is asked; it is built
    /// once in Awake and never refilled.
    /// </summary>
    private List<string> questionList;

    [SerializeField]
    private ReactionManager reactionManager = default;

    [SerializeField]
    private RelationManager relationManager = default;

    [SerializeField]
    private HomeDirector director = default;

    [SerializeField]
    private TutoEffect tutoEffect = default;

    void Awake()
    {
        this.questionList = new List<string>(selectionQuestion);
        fsm.Add(TutorialSystem.TutoState.Begin, new FsmFuncData
        (
            this.EntryTutorial,
            null,
            null
        ));
        fsm.Add(TutorialSystem.TutoState.Name, new FsmFuncData
        (
            this.EntryName,
            null,
            null
        ));
        fsm.Add(TutorialSystem.TutoState.AskSei, new FsmFuncData
        (
            this.EntryAskSei,
            null,
            null
        ));
        fsm.Add(TutorialSystem.TutoState.Alarm, new FsmFuncData
        (
            this.EntryAlarm,
            null,
            null
        ));
        fsm.Add(TutorialSystem.TutoState.AlarmAfterOK, new FsmFuncData
        (
            this.EntryAlarmAfterOK,
            null,
            null
        ));
        fsm.Add(TutorialSystem.TutoState.AlarmAfterNG, new FsmFuncData
        (
            this.EntryAlarmAfterNG,
            null,
            null
        ));
        fsm.Add(TutorialSystem.TutoState.ForSei1, new FsmFuncData
        (
            this.EntryForSei1,
            null,
            null
        ));
        fsm.Add(TutorialSystem.TutoState.Calender, new FsmFuncData
        (
            this.EntryCalendar,
            null,
            null
        ));
        fsm.Add(TutorialSystem.TutoState.ForSei2, new FsmFuncData
        (
            this.EntryForSei2,
            null,
            null
        ));
        fsm.Add(TutorialSystem.TutoState.Memo, new FsmFuncData
        (
            this.EntryMemo,
            null,
            null
        ));
        fsm.Add(TutorialSystem.TutoState.Hair, new FsmFuncData
        (
            this.EntryHair,
            null,
            null
        ));
        fsm.Add(TutorialSystem.TutoState.Closet, new FsmFuncData
        (
            this.EntryCloset,
            null,
            null
        ));
        fsm.Add(TutorialSystem.TutoState.ClosetAf, new FsmFuncData
        (
            this.EntryClosetAf,
            null,
            null
        ));
        fsm.Add(TutorialSystem.TutoState.Error, new FsmFuncData
        (
            this.EntryUpdateError,
            null,
            null
        ));
        fsm.Add(TutorialSystem.TutoState.Restart, new FsmFuncData
        (
            this.EntryRestart,
            null,
            null
       ));
        fsm.Add(TutorialSystem.TutoState.Tap1, new FsmFuncData
        (
            this.EntryTap1,
            null,
            null
       ));
        fsm.Add(TutorialSystem.TutoState.Tap2, new FsmFuncData
        (
            this.EntryTap2,
            null,
            null
       ));
        fsm.Add(TutorialSystem.TutoState.Tap3, new FsmFuncData
        (
            this.EntryTap3,
            null,
            null
       ));
        fsm.Add(TutorialSystem.TutoState.Tap4, new FsmFuncData
        (
            this.EntryTap4,
            null,
            null
       ));
        fsm.Add(TutorialSystem.TutoState.Extention, new FsmFuncData
        (
            this.EntryExtension,
            null,
            null
       ));
    }


    public void Start()
    {
        // Sets the pending state to End until TalkStart supplies the saved progress.
        this.fsm.NextState = TutorialSystem.TutoState.End;
        TutorialSystem.TutoState nowTuto = SingletonMono<SaveSystem>.Instance.SaveData.TutorialState;

        // チュートリアル再びのため
        if (nowTuto == TutorialSystem.TutoState.Begin || nowTuto == TutorialSystem.TutoState.Restart)
        {
            // BGM停止（メタポリスの音）
            soundBgm[0].Stop();
        }
        else
        {
            // BGM再生
            soundBgm[0].Play();
        }

        // 再起動以降なら
        if (nowTuto >= TutorialSystem.TutoState.Restart)
        {
            // The comparison relies on the declaration order of TutoState, so every state declared
            // after Restart also gets the full UI here.
            tutorialUI.OnChangeAllUIEnable();
        }
    }

    public void Update()
    {
        fsm.Update();
    }

    /// <summary>
    /// 保存している進行度から開始.
    /// </summary>
    public void TalkStart()
    {
        TutorialSystem.TutoState stageState = SingletonMono<SaveSystem>.Instance.SaveData.TutorialState;
        // A saved state that is already current or pending is not entered again; Extention is the
        // only case that acts here, re-showing the extension bar and its prompt line.
        if (this.fsm.State == stageState || this.fsm.NextState == stageState)
        {
            if(stageState == TutorialSystem.TutoState.Extention)
            {
                EntryExtensionPrompt();
            }
            // 読み込みの都合上一つ無視して次から再生するものを読み込み
            return;
        }

        this.fsm.NextState = stageState;
    }

    private void EntryTutorial()
    {
        // Chains the opening line, then the BGM line, then the UserMaking scene load, each
        // registered as an end callback right after its Play.
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.TUTORIAL_, false, null, true);
        this.talkController.AddEndCallback(this.Tutorialbgm);
    }

    private void Tutorialbgm()
    {
        // チュートリアルBGM再生
        soundBgm[0].Play();
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.TUTORIALBGM_, false, null, true);
        this.talkController.AddEndCallback(this.ChangeUserMaking);
    }

    public void ChangeUserMaking()
    {
        SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "UserMaking");
    }

    private void EntryName()
    {
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.TUTOINFO_, false, null, true);
        this.talkController.AddEndCallback(this.JobInfo);
    }
    /// <summary>
    /// Picks the line from the saved job: for example Job 2 plays STUDENT_, and any value other
    /// than 0, 1 or 2 plays OTHER_. AskSei is recorded once that line completes.
    /// </summary>
    public void JobInfo()
    {
        UserData userData = SingletonMono<SaveSystem>.Instance.SaveData.UserData;
        int no;
        switch (userData.Job)
        {
            case (int)Job.OfficeWorker:
                no = (int)KeyNo.WORKER_;
                break;
            case (int)Job.HomeMaker:
                no = (int)KeyNo.HOMEMAKER_;
                break;
            case (int)Job.Student:
                no = (int)KeyNo.STUDENT_;
                break;
            default:
                no = (int)KeyNo.OTHER_;
                break;
        }

        this.talkManager.Play(Identifier.Tutorial, no, false, () =>
        {
            this.GoTutorial(TutorialSystem.TutoState.AskSei);
        }, true);
    }


    private void EntryAskSei()
    {
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.QUESTION_, false, null, false);
        // QuestionChoice is registered as a text-end callback, the same pairing ReplayAskSei uses
        // before each repeated choice.
        this.talkController.AddTextEndCallback(this.QuestionChoice);
    }

    public void QuestionChoice()
    {
        // Removes the previous pick, so after the first question the offer holds three entries,
        // and after all three questions only the ending choice remains. The same array serves as
        // labels and as commands.
        questionList.Remove(this.choiceCommand);
        var list = questionList.ToArray();
        this.talkChoice.Play(
            list,
            list,
            this.QuestionSei,
            false, false);
    }

    public void QuestionSei(string command)
    {
        var choices = selectionQuestion;
        this.choiceCommand = command;
        // Compares against the full selectionQuestion array rather than the shrinking list, so the
        // indices stay fixed. The first three answers replay through ReplayAskSei, only the fourth
        // moves to Alarm, and a command matching none does nothing.
        if (command == choices[0])
        {
            this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.QUESTIONINFO_, false, null, true);
            this.talkController.AddEndCallback(this.ReplayAskSei);
        }
        else if (command == choices[1])
        {
            this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.QUESTIONMakeS_, false, null, true);
            this.talkController.AddEndCallback(this.ReplayAskSei);
        }
        else if (command == choices[2])
        {
            
            this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.QUESTIONTALK_, false, null, true);
            this.talkController.AddEndCallback(this.ReplayAskSei);
        }
        else if (command == choices[3])
        {
            this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.QUESTIONOK_, false, null, true);
            this.talkController.AddEndCallback(this.EndAskSei);
        }
    }

    private void ReplayAskSei()
    {
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.QUESTIONagain_, false, null, false);
        this.talkController.AddTextEndCallback(this.QuestionChoice);
    }

    private void EndAskSei()
    {
        GoTutorial(TutorialSystem.TutoState.Alarm);
    }

    private void EntryAlarm()
    {
        // The alarm settings scene loads when the line completes; EntryAlarmAfterOK and
        // EntryAlarmAfterNG each play their own reply and then share AlarmBar.
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.ALARMSET_, false, () =>
        {
            SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "AlarmSettings");
        }, true);
    }

    private void EntryAlarmAfterOK()
    {
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.ALARMSETOK_, false, this.AlarmBar, true);
    }

    private void EntryAlarmAfterNG()
    {
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.ALARMSETNO_, false, this.AlarmBar, true);
    }

    public void AlarmBar()
    {
        // Shows the alarm bar while the bar explanation line plays; AlarmNext hides it and then
        // records ForSei1.
        if (tutorialBar)
        {
            tutorialBar.AppearAlarmBar();
        }
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.ALARMSETBar_, false, AlarmNext, true);
    }

    private void AlarmNext()
    {
        tutorialBar.DisappearAlarmBar();
        GoTutorial(TutorialSystem.TutoState.ForSei1);
    }

    private void EntryForSei1()
    {
        // ForSei1, Calender, ForSei2 and Memo form a linear chain. Each plays one line and records
        // the next state when it completes, ending at Hair.
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.NOTUSED_, false, () =>
        {
            GoTutorial(TutorialSystem.TutoState.Calender);
        }, true);
    }

    private void EntryCalendar()
    {
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.CALENDAR_, false, () =>
        {
            GoTutorial(TutorialSystem.TutoState.ForSei2);
        }, true);
    }

    private void EntryForSei2()
    {
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.INFIRST_, false, () =>
        {
            GoTutorial(TutorialSystem.TutoState.Memo);
        }, true);
    }


    private void EntryMemo()
    {
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.REMINDER_, false, () =>
        {
            GoTutorial(TutorialSystem.TutoState.Hair);
        }, true);
    }

    private void EntryHair()
    {
        // Waits for a choice from talkChoice instead of a talk-end callback; HairSelected receives
        // the chosen index.
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.HAIR_, false, null, true);
        this.talkChoice.AddCallback(HairSelected);
    }

    private void HairSelected(int no)
    {
        // Index 1 unlocks the hairBlack clothes key, and every other index, including 0, unlocks
        // hairWhite. Closet is then entered at once in this scene through GoTutorialImmideate.
        if(no == 1)
        {
            SingletonMono<SaveSystem>.Instance.SaveData.ProductData.AddItemUnlockKey(ProductInfo.Item.Contains.Clothes, this.hairBlack);
        }
        else
        {
            SingletonMono<SaveSystem>.Instance.SaveData.ProductData.AddItemUnlockKey(ProductInfo.Item.Contains.Clothes, this.hairWhite);
        }

        GoTutorialImmideate(TutorialSystem.TutoState.Closet);
    }

    private void EntryCloset()
    {
        // If a line is still playing, the closet line is deferred to that talk's end so it starts
        // only afterwards. Both paths load the Closet scene after the closet line.
        if (this.talkManager.IsTalk)
        {
            this.talkController.AddEndCallback(() =>
            {
                this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.CLOSET_, false, () =>
                {
                    SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Closet");
                }, true);
            });
            return;
        }
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.CLOSET_, false, () =>
        {
            SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Closet");
        }, true);
    }

    private void EntryClosetAf()
    {
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.CLOSETAF_, false, () =>
        {
            GoTutorial(TutorialSystem.TutoState.Error);
        }, true);
    }

    private void EntryUpdateError()
    {
        // Disables the UI for the update-error sequence: error line, BGM stop line, noise effect
        // on, noise effect off, then Reboot. EntryRestart turns the UI back on.
        this.tutorialUI.OnChangeAllUIInEnable();
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.UPDATEERROR_, false, null, true);
        this.talkController.AddEndCallback(EntryUpdateErrorBGM);
    }
    
    private void EntryUpdateErrorBGM()
    {
        // 起動音停止
        soundBgm[0].Stop();
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.UPDATEERRORBGM_, false, null, true);
        this.talkController.AddEndCallback(UpdateErrorEffectPlay);
    }

    private void UpdateErrorEffectPlay()
    {
        this.tutoEffect.ErrorEffectPlay();
        // ChangeAnimator is called here and again in the Reboot load-end callback, once on each
        // side of the reload.
        this.tutorialCharacter.ChangeAnimator();
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.UPDATEERRORNoisePlay_, false, UpdateErrorEffectStop, true);
    }

    private void UpdateErrorEffectStop()
    {
        this.tutoEffect.ErrorEffectStop();
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.UPDATEERRORNoiseStop_, false, null, true);
        this.talkController.AddEndCallback(Reboot);
    }

    public void Reboot()
    {
        // Starts the load system and registers a load-end callback that stops the first BGM,
        // switches the character animator again and records Restart.
        SingletonMono<LoadSystem>.Instance.Execute();
        SingletonMono<LoadSystem>.Instance.AddLoadEndCallBack(() =>
        {
            // BGM停止
            soundBgm[0].Stop();
            tutorialCharacter.ChangeAnimator();
            this.GoTutorial(TutorialSystem.TutoState.Restart);
        }, 0);
    }

    private void EntryRestart()
    {
        // The second BGM track plays from Restart onward until OnExtension stops it.
        this.soundBgm[1].Play();
        this.tutorialUI.OnChangeAllUIEnable();
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.REBOOT_, false, () =>
        {
            this.GoTutorial(TutorialSystem.TutoState.Tap1);
        }, true);
    }

    private void EntryTap1()
    {
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.FREETALK0_, false, () =>
        {
            this.GoTutorial(TutorialSystem.TutoState.Tap2);
        }, true);
        // Each tap state plays its line with a completion callback to the next tap state, adds a
        // reaction, and also records the next state right away without waiting for the line.
        this.reactionManager.AddReaction();
        GoTutorial(TutorialSystem.TutoState.Tap2);
    }

    private void EntryTap2()
    {
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.FREETALK1_, false, () =>
        {
            this.GoTutorial(TutorialSystem.TutoState.Tap3);
        }, true);
        reactionManager.AddReaction();
        GoTutorial(TutorialSystem.TutoState.Tap3);
    }

    private void EntryTap3()
    {
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.FREETALK2_, false, () =>
        {
            this.GoTutorial(TutorialSystem.TutoState.Tap4);
        }, true);
        reactionManager.AddReaction();
        GoTutorial(TutorialSystem.TutoState.Tap4);
    }

    private void EntryTap4()
    {
        this.talkManager.Play(Identifier.Tutorial, (int)KeyNo.FREETALK3_, false, () =>
        {
            this.GoTutorial(TutorialSystem.TutoState.Extention);
        }, true);
        reactionManager.AddReaction();
        GoTutorial(TutorialSystem.TutoState.Extention);
    }

    private void EntryExtension()
    {
        // A reaction is added only while relationManager reports no evolution. If the director is
        // still playing, the extension line is attached to its last direction instead of playing
        // now.
        if (!relationManager.IsEvolution)
        {
            reactionManager.AddReaction();
        }
        if (director.IsPlaying)
        {
            director.AddCallbackToLastDirection(ExtentionTalk);
        }
        else
        {
            ExtentionTalk();
        }
    }

    private void ExtentionTalk()
    {
        talkManager.Play(Identifier.Tutorial, (int)KeyNo.EXTENSION_, false, null, true);
        talkController.AddEndCallback(() =>
        {
            // The extension bar appears only after the extension line ends, whereas
            // EntryExtensionPrompt shows the bar before its prompt line.
            tutorialBar.AppearExBar();
        });
    }

    private void EntryExtensionPrompt()
    {
        tutorialBar.AppearExBar();
        talkManager.Play(Identifier.Tutorial, (int)KeyNo.EXTENSIONprompt_, false, null, true);
    }

    public void OnExtension()
    {
        // Stops the post-restart BGM, plays the completion line and goes home when it ends.
        soundBgm[1].Stop();
        talkManager.Play(Identifier.Tutorial, (int)KeyNo.EXTENSIONexe_, false, null, true);
        talkController.AddEndCallback(GoHome);
    }

    private void GoHome()
    {
        // Loads the Game scene, records Shop as the next tutorial state, levels the character up
        // and then writes the save data, so the level-up is included in that save.
        SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Game");
        var characterData = SingletonMono<SaveSystem>.Instance.SaveData.CharacterData;
        GoTutorial(TutorialSystem.TutoState.Shop);
        characterData.LevelUp();
        SingletonMono<SaveSystem>.Instance.Save();

    }

    private void GoTutorial(TutorialSystem.TutoState state)
    {
        SingletonMono<TutorialSystem>.Instance.GoTutorial(state);
    }
    /// <summary>
    /// Unlike GoTutorial, this also sets the local machine's next state, so the new state's entry
    /// runs in this scene without a reload. HairSelected uses it to reach Closet.
    /// </summary>
    private void GoTutorialImmideate(TutorialSystem.TutoState state)
    {
        SingletonMono<TutorialSystem>.Instance.GoTutorial(state);
        this.fsm.NextState = state;
    }
}
