/*
 * Loads the relation asset into the kept singleton and returns the talk parameters indexed by the
 * saved character's current relation level.
 */
using UnityEngine;

public class DataCarrier : SingletonMono<DataCarrier>
{
    private RelationInfo relationInfo;
    public RelationInfo RelationInfo{ get{ return relationInfo; } }

    public bool IsInEvolutionEvent{ get; internal set; }

    protected override void Awake()
    {
        base.Awake();
		// Only the kept instance loads the asset, so duplicates skip it.
		if( SingletonMono<DataCarrier>.Instance == this )
		{
			relationInfo = Resources.Load<RelationInfo>( "Assets/RelationInfo" );
		}
	}
	
	// 今のレベルのトークデータ
	public RelationInfo.Talk.TalkParam GetNowTalk()
	{
		return this.relationInfo.TalkSheet.Param[SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.NowRelationLevel];
	}
}
