/*
 * Home data tables read from Resources. RelationTalks and HtLottery call Resources.Load on every
 * access. Relations and HtBonus build their collections on first access and then return the cached
 * fields.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ホームで使うデータ表.
/// 初めて使う時に読み込みます
/// </summary>
public class GameSceneParser : MonoBehaviour
{
	private const string RelationInfoPath = "Assets/RelationInfo";
	private const string HTBonusInfoPath = "Assets/HTBonusInfo";

	private Dictionary<int, RelationInfo.Relation.RelationParam> relations;
	private List<HTBonusInfo.Bonus.BonusParam> htBonus;

	/// <summary>
	/// 恋愛度レベルごとのデータ
	/// </summary>
	public RelationInfo.Talk.TalkParam[] RelationTalks
	{
		get { return Resources.Load<RelationInfo>(RelationInfoPath).TalkSheet.Param; }
	}

	/// <summary>
	/// レベルアップ報酬（レベルごと）
	/// </summary>
	public Dictionary<int, RelationInfo.Relation.RelationParam> Relations
	{
		get
		{
			if (relations == null)
			{
				relations = new Dictionary<int, RelationInfo.Relation.RelationParam>();
				foreach (var param in Resources.Load<RelationInfo>(RelationInfoPath).RelationSheet.Param)
				{
					// Dictionary.Add throws on a repeated key, so each relation row's level must
					// be unique.
					relations.Add(param.level, param);
				}
			}
			return relations;
		}
	}

	/// <summary>
	/// ハイタッチボーナス（ポイントの小さい順）
	/// </summary>
	public List<HTBonusInfo.Bonus.BonusParam> HtBonus
	{
		get
		{
			if (htBonus == null)
			{
				htBonus = new List<HTBonusInfo.Bonus.BonusParam>(Resources.Load<HTBonusInfo>(HTBonusInfoPath).BonusSheet.Param);
				// The list is a copy of the asset array, so sorting leaves the asset untouched;
				// subtraction gives ascending points, for example 30, 10, 20 become 10, 20, 30.
				htBonus.Sort((a, b) => a.point - b.point);
			}
			return htBonus;
		}
	}

	/// <summary>
	/// ハイタッチボーナスの抽選
	/// </summary>
	public HTBonusInfo.Lottery.LotteryParam[] HtLottery
	{
		get { return Resources.Load<HTBonusInfo>(HTBonusInfoPath).LotterySheet.Param; }
	}
}
