/*
 * Loads characters, plays the study tutorial once loading ends, and computes study success
 * percentages.
 */
using UnityEngine;

public class StudyScene : SceneBase
{
	[SerializeField]
	private CharacterLoader loader;	// キャラクタローダー

	public override void OnLoad( int slotNo )
	{
		base.OnLoad( slotNo );

		loader.OnLoad( CharacterLoader.Mode.GameScene );
	}

	// 読み込み処理終了時
	public override void OnLoadEnd()
	{
		base.OnLoadEnd();

		// チュートリアルを再生して良いなら再生する
		SingletonMono<TutorialSystem>.Instance.PlayTutorialEx( TutorialInfo.Ex.TutoEx.Study );
	}

	// 勉強の成功度数を計算する
	public static float CalculateSuccess( float sync, float difficulty, float level )
	{
		// Squared sync over squared (difficulty + level), minus level / 100, clamped to 0–1 and
		// scaled to 0–100; for example, sync 3, difficulty 1 and level 2 give 9 / 9 − 0.02, which
		// is 98.
		return Mathf.Clamp01( (sync * sync) / ((difficulty + level) * (difficulty + level)) - level / 100f ) * 100f;
	}
}
