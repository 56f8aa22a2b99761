/*
 * Holds one character's saved progress: the relation gauge, the romance level reached, the current
 * level, a personality choice, the clothes IDs and bonus counts. The Relation setter clamps the
 * gauge to the current talk's mustExp. LevelUp raises the current level to at most 11 and lifts
 * the highest level to match. It also empties the gauge, clears reaction and story fields in the
 * user save, and unlocks clothes 11001 from level 5. ResetLevel drops only the current level and
 * personality.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CharacterData
{
	// 初期服の装備状況
	public static readonly int[] FirstClothes = new[]{
		11000,
		12000,
		13000,
    };

	//-----------------------------------

	// クラス変数宣言
	[SerializeField]
	private int relation;           // 顔出し率
	[SerializeField]
	private bool [] getRelationLevelBonus = new bool[12];           // 恋愛ボーナスを取ったか
	[SerializeField]
	private int relationLevel;      // 恋愛度LV
	[SerializeField]
	private int nowRelationLevel;		// 今の恋愛度レベル
	[SerializeField]
	private int personality;			// 性格選択肢
	[SerializeField]
	private List<int> clothesIds = new List<int>(FirstClothes);      // 服ID
	[SerializeField]
	private int coinBonus;			    // ボーナスコイン数
	[SerializeField]
	private int syncBonus;              // ボーナスシンクロ数
	[SerializeField]
	private int expBonus;               // ボーナス経験値数

	// コンストラクタ
	public CharacterData()
	{
	}

	// プロパティ
	public int Relation {
		get { return relation; }
		set { 
			// With mustExp 100, setting 130 stores 100 and setting -5 stores 0.
			int maxExp = SingletonMono<DataCarrier>.Instance.GetNowTalk().mustExp; // 顔出し率のゲージ最大値.
			relation = value;
			relation = Mathf.Clamp (relation, 0, maxExp);
		}
	}

	public bool[] GetRelationLevelBonus {
		get { return getRelationLevelBonus; } 
		set { getRelationLevelBonus = value; }
	}


	public int RelationLevel {
		get { return relationLevel; }
		set { relationLevel = value; }
	}

	public int NowRelationLevel {
		get { return nowRelationLevel; }
		set { nowRelationLevel = value; }
	}

	public int Personality {
		get { return personality; }
		set { personality = value; }
	}

	public List<int> ClothesIds {
		get { return clothesIds; }
		set { clothesIds = value; }
	}

	public int CoinBonus {
		get { return coinBonus; }
		set { coinBonus = value; }
	}

	public int SyncBonus {
		get { return syncBonus; }
		set { syncBonus = value; }
	}

	public int ExpBonus {
		get { return expBonus; }
		set { expBonus = value; }
	}

	//-----------------------------------

	//-----------------------------------
	// Public methods.

	/// <summary>
	/// Levelup.
	/// </summary>
	public void LevelUp()
	{
		// 11を超えるとカンスト
		this.nowRelationLevel++;
		// From 11 the increment gives 12, and Min brings it back to 11.
		this.nowRelationLevel = Mathf.Min (this.nowRelationLevel, 11);
		// 最高恋愛度LVを上げる
		if ( this.nowRelationLevel > this.relationLevel) {
			this.relationLevel = this.nowRelationLevel;
		}
		// Writes the field directly, so the clamp and talk lookup are skipped.
		this.relation = 0;
		UserData userData = SingletonMono<SaveSystem>.Instance.SaveData.UserData;
		userData.ReactionMaxtime = DateTime.MinValue;
		userData.ReactionLimit = 0;
		userData.MainStory = 0;

        ProductData productData = SingletonMono<SaveSystem>.Instance.SaveData.ProductData;

        // 恋愛レベル5でハロウィンドレスが解禁される
        if (this.relationLevel >= 5 && !productData.HasItemUnlockKey(ProductInfo.Item.Contains.Clothes, 11001))
        {
            // The check keeps the unlock key from being added twice.
            productData.AddItemUnlockKey(ProductInfo.Item.Contains.Clothes, 11001);
        }
    }

	/// <summary>
	/// LevelのResetを担うメソッド
	/// </summary>
	public void  ResetLevel() {
		// relationLevel is left alone, so the highest level reached and the level 5 unlock stay in
		// place.
		nowRelationLevel = 1;
		personality = 0;
	}

	//-----------------------------------
}
