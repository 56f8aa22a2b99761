/*
 * Keeps the header in calendar mode while the scene lives and switches it to the clock on destroy.
 * It loads the tutorial character on load and starts the tutorial talk once loading ends.
 */
using UnityEngine;

public class TutorialScene : SceneBase
{
	[SerializeField]
	private TutorialCharacter tutorialCharacter;	// チュートリアルのキャラクター制御

	[SerializeField]
	private TutorialTalk tutorialTalk;	// チュートリアル専用会話システム

	[SerializeField]
	private TalkManager talkManager;	// 会話システム

	//##################################################
	// Set Display Mode
	//##################################################
	void Start()
	{
		// 基本はカレンダー
		SingletonMono<HeaderSystem>.Instance.SetDisplayMode( HeaderSystem.DisplayMode.Calender );
	}

	void OnDestroy()
	{
		// 終了時、残らないように時計にしておく
		if( SingletonMono<HeaderSystem>.Instance != null )
		{
			SingletonMono<HeaderSystem>.Instance.SetDisplayMode( HeaderSystem.DisplayMode.Time );
		}
	}


	public override void OnLoad( int slotNo )
	{
		base.OnLoad( slotNo );

		tutorialCharacter.OnLoad();
	}

	public override void OnLoadEnd()
	{
		base.OnLoadEnd();

		// チュートリアルの会話開始
		// 強制的に開始
		talkManager.Init(-1, true);
		// Started only after the talk manager has been initialised on the line above.
		tutorialTalk.TalkStart();
	}
}
