/*
 * Replays one conversation for the album scene, which supplies a title, a replay index and the
 * relation level to restore afterwards. After loading, Update waits and then fades a full-screen
 * image away, picks a talk from the index and plays it; the talk's end callback starts a fade back
 * to opaque, which leads to OnBack. Index 101 instead runs a chain of talks with a BGM stop and an
 * error effect between them. The mode and elapsedTimeSec fields hold the state that Update
 * advances, and every exit shown goes through OnBack.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ReminiscenceScene : SceneBase 
{
    /// <summary>
    /// FadeIn waits and then clears the image, Normal idles while a talk plays, and FadeOut waits
    /// and then makes the image opaque again.
    /// </summary>
    private enum Mode
    {
        FadeIn,
        Normal,
        FadeOut,
    }

    /// <summary>
    /// Each fade holds for its wait time and then changes alpha over its fade time, so each one
    /// spans 2.5 seconds.
    /// </summary>
    private const float WaitFadeInTimeSec = 1.0f;
    private const float FadeInTimeSec = 1.5f;

    private const float WaitFadeOutTimeSec = 1.0f;
    private const float FadeOutTimeSec = 1.5f;

    [SerializeField]
    private TextMeshProUGUI titleText = null;

    [SerializeField]
    private CharacterLoader characterLoader = null;

    [SerializeField]
    private TalkManager talkManager = null;

    [SerializeField]
    private Image fadeEffectImage = null;

    [SerializeField]
    private GameObject backObject = null;

    //チュートリアルのエフェクトをムリヤリ仕込む
    [SerializeField]
    private TutoEffect tutoEffect = null;

    private Mode mode = Mode.FadeIn;
    private float elapsedTimeSec = 0.0f;
    /// <summary>
    /// The value -1 means no index was set; if it is still -1 when the fade-in ends, nothing plays
    /// and OnBack runs at once.
    /// </summary>
    private int reminiscenceIndex = -1;

    //終了後の関係値レベルをリセットするために保持しておく
    private int originalRelationLevel = -1;

    public override void OnLoad(int slotNo)
    {
        base.OnLoad(slotNo);
        characterLoader.OnLoad(CharacterLoader.Mode.GameScene);
    }

    public override void OnLoadEnd()
    {
        base.OnLoadEnd();

        // Chooses the set passed to Init: values above 11 (such as 101) use 0, 10 uses 9, and any
        // other value passes through unchanged.
        int talkIndex = (reminiscenceIndex > 11) ? 0 : reminiscenceIndex;

        if (talkIndex == 10)
        {
            talkIndex = 9;
        }

        talkManager.Init(talkIndex, false);

        mode = Mode.FadeIn;
        elapsedTimeSec = 0.0f;
    }

    public void SetTitle(string title)
    {
        titleText.text = title;
    }

    public void SetReminiscenceIndex(int reminiscenceIndex)
    {
        Debug.Log("RemiscenceInd:" + reminiscenceIndex);
        this.reminiscenceIndex = reminiscenceIndex;
    }

    public void SetNowRelationLevel(int nowRelationLevel)
    {
        Debug.Log("NowRelationLv:" + nowRelationLevel);
        this.originalRelationLevel = nowRelationLevel;
    }

    private void Update()
    {
        if (InputSystem.GetEscapeDown() &&
            InputSystem.RaycastTarget(backObject))
        {
            OnBack();
            return;
        }

        switch (mode)
        {
            case Mode.FadeIn:
                if(elapsedTimeSec < WaitFadeInTimeSec)
                {
                    elapsedTimeSec += Time.deltaTime;
                }
                else if(elapsedTimeSec < (WaitFadeInTimeSec + FadeInTimeSec))
                {
                    Color color = fadeEffectImage.color;
                    // Alpha falls from 1 to 0 over the fade; for example, an elapsed time of 1.75
                    // gives 1 - 0.75 / 1.5 = 0.5.
                    color.a = 1 - (elapsedTimeSec - WaitFadeInTimeSec) / FadeInTimeSec;
                    fadeEffectImage.color = color;
                    elapsedTimeSec += Time.deltaTime;
                }
                else
                {
                    mode = Mode.Normal;
                    elapsedTimeSec = 0.0f;
                    fadeEffectImage.gameObject.SetActive(false);
                    
                    //再生
                    if (reminiscenceIndex == -1)
                    {
                        OnBack();
                    }
                    else
                    {
                        CharaInfo.Talk.Identifier id = CharaInfo.Talk.Identifier.Evolution;
                        int index = 0;
                        // Evolution talks use index 0, except replay index 10, which uses 2.
                        if (reminiscenceIndex == 10)
                        {
                            index = 2;
                        }
                        
                        // Indices of 100 and above select Memory talks at the index minus 100, so
                        // 103 plays Memory talk 3.
                        if (reminiscenceIndex >= 100)
                        { 
                            id = CharaInfo.Talk.Identifier.Memory;
                            index = reminiscenceIndex - 100;
                            //エラー表示を合間に入れる
                            if(index == 1)
                            {
                                //エラー出すために写真の再生を変更
                                talkManager.Play(id, index, false, null, true);
                                // For index 101, the fade-out is left to a chain in which
                                // EntryUpdateErrorBGM, UpdateErrorEffectPlay and
                                // UpdateErrorEffectStop each start the next step when their talk
                                // ends.
                                talkManager.TalkController.AddEndCallback(EntryUpdateErrorBGM);
                                return;
                            }
                        }

                        talkManager.Play(
                            id,
                            index,
                            false, 
                            () => 
                            {
                                mode = Mode.FadeOut;
                                elapsedTimeSec = 0.0f;
                                fadeEffectImage.gameObject.SetActive(true);
                            },  
                            true);
                    }
                }
                break;

            case Mode.Normal:
                break;

            case Mode.FadeOut:
                if (elapsedTimeSec < WaitFadeOutTimeSec)
                {
                    elapsedTimeSec += Time.deltaTime;
                }
                else if (elapsedTimeSec < (WaitFadeOutTimeSec + FadeOutTimeSec))
                {
                    Color color = fadeEffectImage.color;
                    // Alpha rises from 0 to 1 in the same way the fade-in lowered it; when the
                    // fade ends, mode becomes Normal so that this branch does not call OnBack a
                    // second time.
                    color.a = (elapsedTimeSec - WaitFadeOutTimeSec) / FadeOutTimeSec;
                    fadeEffectImage.color = color;
                    elapsedTimeSec += Time.deltaTime;
                }
                else
                {
                    mode = Mode.Normal;
                    elapsedTimeSec = 0.0f;
                    OnBack();
                }
                break;
        }
    }

    //BGM停止
    private void EntryUpdateErrorBGM()
    {
        // The BGM is stopped only if one is present; then Memory talk 3 plays, and its end starts
        // the effect step.
        if(this.SoundBgm)
        {
            this.SoundBgm.Stop();
        }
        
        //音声
        int index = 3;
        talkManager.Play(CharaInfo.Talk.Identifier.Memory, index, false, null, true);
        talkManager.TalkController.AddEndCallback(UpdateErrorEffectPlay);
    }

    private void UpdateErrorEffectPlay()
    {
        //エフェクト再生
        tutoEffect.ErrorEffectPlay();

        
        //音声
        int index = 4;
        // The error effect runs for the length of Memory talk 4, and that talk's end callback
        // stops the effect.
        talkManager.Play(CharaInfo.Talk.Identifier.Memory, index, false, UpdateErrorEffectStop, true);
    }

    private void UpdateErrorEffectStop()
    {
        //エフェクト停止
        tutoEffect.ErrorEffectStop();

        //音声
        int index = 5;
        // Memory talk 5 ends the chain by starting the same fade-out that the usual path uses.
        talkManager.Play(CharaInfo.Talk.Identifier.Memory, index, false,
            () => {
                mode = Mode.FadeOut;
                elapsedTimeSec = 0.0f;
                fadeEffectImage.gameObject.SetActive(true);
        }, true);
    }

    public void OnBack()
    {
        // The callback is registered before the load so that the reminiscence tab is selected once
        // the Album scene has loaded.
        SingletonMono<LoadSystem>.Instance.AddLoadEndCallBack(() =>
        { 
            GameObject album = GameObject.Find("Album");
            AlbumScene albumScene = album.GetComponent<AlbumScene>();
            albumScene.SetReminiscenceTab();
        });
        // Writes back the level recorded by SetNowRelationLevel; if that was never called, -1 is
        // written.
        SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.NowRelationLevel = originalRelationLevel;
        Debug.Log("Restore NowRelationLv:" + originalRelationLevel);
        SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Album");
    }
}
