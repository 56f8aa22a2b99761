// チュートリアルのリアクションゲージ
public class TutorialReactionGage : ReactionGage
{
	//########################################
	/**
	 *	@brief	ゲージの現在の値を更新する
	 *
	 *	@param	percent = 0f..1f
	 */
	//----------------------------------------
	protected override void UpdateGageValue( ref float percent )
	{
		// Fills the gauge from saved data, not from the incoming percent.
		var userData = SingletonMono<SaveSystem>.Instance.SaveData.UserData;

		// For example, a limit of 30 over 60 gives 0.5, and the clamp keeps the result within 0 to
		// 1.
		percent = UnityEngine.Mathf.Clamp01( (float)userData.ReactionLimit / (float)Manager.Limit );
	}
}
