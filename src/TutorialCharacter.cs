/*
 * Prepares the tutorial character. It loads the character through CharacterLoader and queues a
 * load job that starts an async load of an animator controller, then polls until it is done. When
 * loading ends, Begin or Restart tutorial states set the character's State and Reset parameters.
 * ChangeAnimator swaps in the loaded controller, and before the job finishes that controller is
 * null.
 */
using UnityEngine;

public class TutorialCharacter : MonoBehaviour
{
	[SerializeField]
	private CharacterLoader loader;	// キャラクタローダー

	ResourceRequest loadReq;

	private RuntimeAnimatorController animator;


	CharaInfo.Table.TableParam charaInfo;


	[SerializeField]
	private Animator anime;

	public void OnLoad()
	{
		loader.OnLoad( CharacterLoader.Mode.GameScene );


		SingletonMono<LoadSystem>.Instance.AddLoadJob( new LoadFuncData(
			() =>
			{
				loadReq = Resources.LoadAsync( "Character/sei/sei-rob" );
			},
			() =>
			{
				// 登録したアセットが読み込めたらtrue
				if( loadReq.isDone == false ) { return false; }
				// Becomes null if the loaded asset is not a RuntimeAnimatorController.
				animator = loadReq.asset as RuntimeAnimatorController;
				return true;
			}
		) );

		SingletonMono<LoadSystem>.Instance.AddLoadEndCallBack( OnLoadEnd, 0 );
	}

	// ロード完了時
	void OnLoadEnd()
	{
		var saveData = SingletonMono<SaveSystem>.Instance.SaveData;

		if( saveData.TutorialState == TutorialSystem.TutoState.Begin || saveData.TutorialState == TutorialSystem.TutoState.Restart )
		{
			// キャラクターのAnimatorのステートを設定する
			loader.Linker.Animator.SetInteger( "State", 1 );
			loader.Linker.Animator.SetBool( "Reset", true );	
		}
	}

	public void ChangeAnimator()
	{
		loader.Linker.Animator.runtimeAnimatorController = animator;
	}
}
