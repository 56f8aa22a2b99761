/*
 * Home direction that fills the displayed affection gauge from startExp up by addExp over 0.5
 * seconds. When it ends, it enables the relation manager if the shown value has reached the
 * current talk's mustExp.
 */
using UnityEngine;

/// <summary>
/// 親密度ゲージが上がる演出
/// </summary>
public class ExpDirection : HomeDirectionBase
{
	// ゲージが上がる時間
	const float Duration = 0.5f;

	int addExp;
	int startExp;
	float time;

	/// <param name="addExp">上がる量（ボーナス込み）</param>
	/// <param name="bonusRate">ボーナスの割合（上がる量に含まれている）</param>
	/// <param name="startExp">上がる前の親密度</param>
	public ExpDirection(int addExp, float bonusRate, int startExp)
	{
		this.addExp = addExp;
		this.startExp = startExp;
	}

	public override void Begin()
	{
		time = 0f;
		Data.RelationManager.ChangeDirectionActive(true);
	}

	public override bool Update()
	{
		time += Time.deltaTime;
		// The fill is linear; for example, startExp 100 and addExp 40 show 120 at 0.25 s, and the
		// clamp holds the value at 140 from 0.5 s on.
		Data.RelationManager.ShowRelation = startExp + (int)(addExp * Mathf.Clamp01(time / Duration));
		return time < Duration;
	}

	public override void End()
	{
		base.End();
		Data.RelationManager.ChangeDirectionActive(false);
		if (Data.RelationManager.ShowRelation >= DataCarrier.Instance.GetNowTalk().mustExp)
		{
			Data.RelationManager.Enable();
		}
	}
}
