/*
 * Runs the camera mode screen. The shutter starts or cancels a self-timer that Update counts down
 * with voice cues, and when it runs out a coroutine captures a square screenshot. The capture
 * replaces the background, hides the character and shows a save check. SavePhoto writes a JPG and
 * shows a dialog that may grant a share reward, then EndTakingPhoto returns to shooting. The album
 * counts as full at 99 saved photos, checked on load and on each shutter press.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CameraModeScene : SceneBase
{
    private const string SelfTimerVoicePath = "Sound/Voice/";
    private const string SelfTimerVoiceIndex = "111";
    private const string SayCheeseVoiceIndex = "112";
    private const string RoboVoiceIndex = "0";
    private const string HumanVoiceIndex = "3";
    private const string NormalVoiceIndex = "7";
    private const string ServantVoiceIndex = "12";
    private const string YandereVoiceIndex = "13";

    public GameObject UIRootGameObject;
    public GameObject SaveCheckUIRootGameObject;
    public CharacterLoader characterLoader;
    public CameraModeCharacter character;
    public CameraModeBG CameraModeBG;

    public GameObject modelParent;
    public FaceList faceList;
    public PoseList poseList;
    public GameObject confirm;
    public FlushEffect flushEffect;
    public GameObject defaultFooter;
    public SoundSe menuSelectSE;
    public SoundSe menuCancelSE;

    public GameObject selfTimerFooter;
    public TextMeshProUGUI selfTimerText;
    public TimerButton timerButton;
    public AudioSource selfTimerVoice;
    public ShareRewardDialog shareRewardDialog;
    public GameObject backObject;
    public GameObject backObject2;

	public RectTransform BGRect;

	private Animator characterAnimator;

    private Texture2D photoTexture;
    private string fileName;
    /// <summary>
    /// selfTimerActive, elapsedSecond and nextVoiceSecond are reset together by OnShutter and read
    /// each frame by Update during a countdown.
    /// </summary>
    private bool selfTimerActive;
    private float elapsedSecond = 0f;
    private int nextVoiceSecond = 0;
    private bool saidCheeseFlag;
    /// <summary>
    /// Blocks repeated SavePhoto taps; only EndTakingPhoto clears it.
    /// </summary>
    private bool isSavingPicture;

	public bool IsOpen { get; set; }

    private void OnApplicationQuit()
    {
        Singleton<PlayShutterSoundSystem>.Instance.ReleaseResource();
    }

    #region Method

    public void OnBack()
    {
        // During a countdown Back only stops it, since OnShutter flips selfTimerActive off; the
        // scene is left only when no timer runs.
        if (selfTimerActive)
        {
            OnShutter();
        }
        else
        {
            SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Game");
        }
    }

    public void OnClickAlbumButton()
    {
        if (selfTimerActive)
        {
            OnShutter();
        }

        SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Album");
    }

    public void OnChangeCamera()
    {
        if (selfTimerActive)
        {
            OnShutter();
        }
    }

    #endregion Method

    public override void OnLoad(int slotNo)
    {
        base.OnLoad(slotNo);

        characterLoader.OnLoad(CharacterLoader.Mode.CameraScene);
    }

    public override void OnLoadEnd()
    {
        base.OnLoadEnd();

        IsOpen = true;

        CameraModeBG.Init();

        character.Init(characterLoader.Model);
        faceList.Init();
        poseList.Init();

        SaveData saveData = SingletonMono<SaveSystem>.Instance.SaveData;
        if (saveData.SavedImageFilePathList.Count >= 99)
        {
            SingletonMono<DialogSystem>.Instance.Show("アルバムが写真でいっぱいです", "OK", null, DialogSystem.Layout.Title);
        }

		SingletonMono<TutorialSystem>.Instance.PlayTutorialEx(TutorialInfo.Ex.TutoEx.Camera);
    }

    public void OnShutter()
    {
        SaveData saveData = SingletonMono<SaveSystem>.Instance.SaveData;
        // With 99 saved photos the shutter only shows the full-album dialog and the countdown
        // state does not change.
        if (saveData.SavedImageFilePathList.Count >= 99)
        {
            SingletonMono<DialogSystem>.Instance.Show("アルバムが写真でいっぱいです", "OK", null, DialogSystem.Layout.Title);
            return;
        }

        // The same button starts and cancels, so each call flips the state and restarts the count
        // at the timer length.
        selfTimerActive = !selfTimerActive;
        elapsedSecond = 0;
        nextVoiceSecond = timerButton.GetTimer();
        saidCheeseFlag = false;

        // 「せるふたいま～」の再生を止める
        TalkManager.StopVoice(selfTimerVoice);
		// セルフタイマーアイコンの開始位置変更処理
		timerButton.StartTakingPicture();

        // カウントダウンスタート
        if (selfTimerActive)
        {
            poseList.gameObject.SetActive(false);
            faceList.gameObject.SetActive(false);
            defaultFooter.SetActive(false);
            selfTimerFooter.SetActive(true);

            selfTimerText.text = nextVoiceSecond.ToString();
        }
        // カウントダウンストップ
        else
        {
            poseList.gameObject.SetActive(true);
            faceList.gameObject.SetActive(true);
            defaultFooter.SetActive(true);
            selfTimerFooter.SetActive(false);
			// セルフタイマーアイコン終了位置変更処理
			timerButton.EndTakingPicture();
        }
    }

    public void Update()
    {
		if (InputSystem.GetEscapeDown() && IsOpen)
		{
			// Escape acts only when the raycast hits a back object; while the save check is shown
			// it cancels the save instead of leaving.
			if (InputSystem.RaycastTarget(backObject) || InputSystem.RaycastTarget(backObject2))
			{
				if (SaveCheckUIRootGameObject.activeSelf)
				{
					FailedOrCancelSavePhoto();
					return;
				}

				OnBack();
				return;
			}
		}

        if (selfTimerActive)
        {
            elapsedSecond += Time.deltaTime;

            // When time runs out the footer and lists are restored first, and the capture
            // coroutine hides the main UI itself.
            if (elapsedSecond >= timerButton.GetTimer())
            {
                selfTimerActive = false;
                elapsedSecond = 0;

                poseList.gameObject.SetActive(true);
                faceList.gameObject.SetActive(true);
                defaultFooter.SetActive(true);
                selfTimerFooter.SetActive(false);
				// セルフタイマーアイコン終了位置変更処理
				timerButton.EndTakingPicture();

                StartCoroutine(StartTakingPhoto());
            }
            else
            {
                // The count is the timer minus whole elapsed seconds: with a 3-second timer, 0.2
                // seconds shows 3, 1.0 shows 2 and 2.5 shows 1.
                int secondInt = timerButton.GetTimer() - (int)elapsedSecond;
                selfTimerText.text = secondInt.ToString();

                // nextVoiceSecond starts at the timer length and drops by one after each match, so
                // one cue is tried per shown number.
                if (secondInt == nextVoiceSecond)
                {
                    string _voicePath = string.Empty;
                    // 絆レベルが0,1(ロボ)の場合
                    if (SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.RelationLevel < 2)
                    {
                        _voicePath = "s_0_" + SelfTimerVoiceIndex + "_" + nextVoiceSecond.ToString();
                        TalkManager.PlayVoice(selfTimerVoice,SelfTimerVoicePath + _voicePath);
                    }
                    // 絆レベルが2～5の場合
                    else if (SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.RelationLevel < 6)
                    {
                        _voicePath = "s_3_" + SelfTimerVoiceIndex + "_" + nextVoiceSecond.ToString();
                        TalkManager.PlayVoice(selfTimerVoice,SelfTimerVoicePath + _voicePath);
                    }
                    // 絆レベルが6以上の場合
                    else
                    {
                        // At relation level 6 or higher a 3-second timer plays one cheese line
                        // picked by personality, each with its own elapsed threshold.
                        // nextVoiceSecond drops even when nothing plays, so personality 0 skips
                        // the cue at 0.2 seconds and speaks at the 2 cue after 1.0 second.
                        if (timerButton.GetTimer() == 3 && saidCheeseFlag == false)
                        {
                            // 性格が0の場合
                            if (SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.Personality == 0 && elapsedSecond > 0.6f)
                            {
                                _voicePath = "s_7_" + SayCheeseVoiceIndex;
                                saidCheeseFlag = true;
                                TalkManager.PlayVoice(selfTimerVoice,SelfTimerVoicePath + _voicePath);
                            }
                            // 性格が1の場合
                            else if (SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.Personality == 1 && elapsedSecond > 0f)
                            {
                                _voicePath = "s_12_" + SayCheeseVoiceIndex;
                                saidCheeseFlag = true;
                                TalkManager.PlayVoice(selfTimerVoice,SelfTimerVoicePath + _voicePath);
                            }
                            // 性格が2の場合
                            else if (SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.Personality == 2 && elapsedSecond > 1)
                            {
                                _voicePath = "s_13_" + SayCheeseVoiceIndex;
                                saidCheeseFlag = true;
                                TalkManager.PlayVoice(selfTimerVoice,SelfTimerVoicePath + _voicePath);
                            }
                        }
                        else if (timerButton.GetTimer() != 3)
                        {
                            _voicePath = "s_3_" + SelfTimerVoiceIndex + "_" + nextVoiceSecond.ToString();
                            TalkManager.PlayVoice(selfTimerVoice, SelfTimerVoicePath + _voicePath);
                        }
                    }
                    nextVoiceSecond--;
                }
            }
        }
    }

    private IEnumerator StartTakingPhoto()
    {
        UIRootGameObject.SetActive(false);

        // シャッター音を鳴らす
        Singleton<PlayShutterSoundSystem>.Instance.PlayShutterSound();

        // Waiting for the end of the frame lets it render without the hidden UI before ReadPixels
        // copies the screen.
        yield return new WaitForEndOfFrame();

        CameraModeBG.StopCamera();

        flushEffect.Init();

		// Crops a centered square whose side is the screen width: on a 1080 by 1920 screen the
		// offset is 420, so rows 420 to 1500 from the bottom are read.
		float offset = ((Screen.height - Screen.width) * 0.5f);
		// The previous capture is freed before a new texture is allocated, so repeated shots do
		// not pile up textures.
		Destroy(photoTexture);
		photoTexture = new Texture2D(Screen.width, Screen.width, TextureFormat.ARGB32, false);
		photoTexture.ReadPixels(new Rect(0, offset, Screen.width, Screen.width), 0, 0);
		photoTexture.filterMode = FilterMode.Bilinear;
		photoTexture.Apply();

		// The photo becomes the background and the live character is hidden, so the screen shows
		// the still image during the save check.
		CameraModeBG.OverrideTexture(photoTexture);

        // キャラを非表示にする
        character.DeactivateCharacter();
        SaveCheckUIRootGameObject.SetActive(true);
    }

    public void FailedOrCancelSavePhoto()
    {
        EndTakingPhoto();
    }

    public void SavePhoto()
    {
        if (photoTexture == null)
        {
            return;
        }

		if (isSavingPicture)
		{
			return;
		}
		isSavingPicture = true;

        // Encoded at JPG quality 100; a null path from PhotoIOSystem counts as a failed save and
        // sends the scene back to shooting.
        var bytes = photoTexture.EncodeToJPG(100);
        var relativePath = Singleton<PhotoIOSystem>.Instance.SavePhoto(bytes, true);

        if (relativePath == null)
        {
            SingletonMono<DialogSystem>.Instance.Show
            (
                new string[] { "保存に失敗しました", "アルバムがいっぱいになっているか\nストレージに十分な空き領域がない\n可能性があります。" },
                "OK",
                null,
                DialogSystem.Layout.TitleContent
            );
            FailedOrCancelSavePhoto();
            return;
        }

        fileName = System.IO.Path.GetFileName(relativePath);
        ShowCompleteDialog();
    }

    public void CompletedSavePhoto()
    {
    }


    private void ShowCompleteDialog()
    {
        SingletonMono<DialogSystem>.Instance.Show
        (
            new string[] { "保存が完了しました", "私のセイを自慢する♪", "※顔や場所など、個人が特定できるような<br>写真の投稿はご遠慮ください。" },
            "OK",
            _ =>
            {
                // Runs when the completion dialog closes; the share reward is checked before
                // returning to shooting.
                CheckRewardTicket();
                EndTakingPhoto();
            },
            DialogSystem.Layout.SNS
        );
    }

    public void EndTakingPhoto()
    {
        character.ActivateCharacter();
        CameraModeBG.StartCamera();

        SaveCheckUIRootGameObject.SetActive(false);
        UIRootGameObject.SetActive(true);
        faceList.Init();
        poseList.Init();

        // SavePhoto連打防止用Lock解除
        isSavingPicture = false;
    }

    private void CheckRewardTicket()
    {
        // WasShared is cleared once read, so one share grants at most one reward of 2 tickets,
        // each using one ShareRewardLimit and saved at once.
        if (SingletonMono<DialogSystem>.Instance.WasShared)
        {
            SingletonMono<DialogSystem>.Instance.WasShared = false;
            UserData userData = SingletonMono<SaveSystem>.Instance.SaveData.UserData;
            if (userData.ShareRewardLimit > 0)
            {
                ItemData itemData = SingletonMono<SaveSystem>.Instance.SaveData.ItemData;
                itemData.AddItem(ItemInfo.Item.ID.Ticket, 2);
                userData.ShareRewardLimit--;
                SingletonMono<SaveSystem>.Instance.Save();

                shareRewardDialog.Open(2);
            }
        }
    }

    public void PlayMenuSelectSE()
    {
        if (menuSelectSE != null) menuSelectSE.Play();
    }

    public void PlayMenuCancelSE()
    {
        if (menuCancelSE != null) menuCancelSE.Play();
    }
}
