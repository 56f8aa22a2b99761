/*
 * Tracks how many reactions the user has made against a limit taken from the talk data for the
 * current relation level, with the count and timestamps stored in the save data. When AddReaction
 * brings the count up to the limit, it adds relation experience, stamps the time and enters
 * cooltime. Update clears the cooltime ten minutes after that stamp, and ShowAds offers an ad that
 * clears it early by spending one of the remaining clears. The panel slides in while a dialog, the
 * bar effect or the direction flag is active.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// セイの反応を司る管理クラス
/// </summary>
public class ReactionManager : HomeUIBase {
	// ----- public elements -----

	/// <summary>反応エフェクトの表示時間</summary>
	const float EffectDuration = 1.0f;
	/// <summary>ハイタッチボーナス加算値</summary>
	const int AddHighTouchBonus = 5;

	// ----- private elements -----

	/// <summary>ゲームシーンパース</summary>
	[SerializeField] private GameSceneParser parser;
	/// <summary>クールタイムゲージ</summary>
	[SerializeField] private ReactionGage gage;
	/// <summary>親密度マネージャ</summary>
	[SerializeField] private RelationManager relationManager;

	/// <summary>クールタイム中か</summary>
	public bool IsCooltime { get { return SaveSystem.Instance.SaveData.UserData.ReactionLimit >= limit; } }
	/// <summary>クールタイム限界値を求める</summary>
	int limit;
	public int Limit { get { return limit; } }
	/// <summary>HomeUI</summary>
	private HomeUI homeUI;
	/// <summary>HomeUIActive</summary>
	private bool barUpActive = false, directionActive = false;

	// ----- public methods -----

	/// <summary>
	/// 起動
	/// </summary>
	void Awake() {
		// Runs first so limit is set before UpdateCooltime reads IsCooltime.
		DataUpdate();
		UpdateCooltime();
		UpdateUI(false, true);
		// A level change alters which talk entry, and thus which limit, applies.
		relationManager.OnAfterEvolutionEvent.AddListener(DataUpdate);

		// homeUI stays null without a root GameScene; ShowAds checks for that before notifying.
		GameScene gScene = transform.root.GetComponent<GameScene>();
		if (gScene) {
			homeUI = gScene.HomeUI;
		}
	}

	/// <summary>
	/// 最新データ反映
	/// </summary>
	public void DataUpdate() {
		CharacterData saveData = SaveSystem.Instance.SaveData.CharacterData;
		// The entry is chosen by the saved relation level, so each level can have its own limit.
		var data = parser.RelationTalks[saveData.RelationLevel];
		limit = data.talkLimit;
	}

	private void Update() {
		UpdateCooltime();
		UpdateUI(false, false);
	}

	/// <summary>
	/// 更新
	/// </summary>
	public void AddReaction() {
		UserData userData = SaveSystem.Instance.SaveData.UserData;
		CharacterData saveData = SaveSystem.Instance.SaveData.CharacterData;
		userData.ReactionLimit++;
		// Clamps after the increment: with limit 3 and a count of 3, the count stays 3.
		userData.ReactionLimit = Mathf.Min(userData.ReactionLimit, limit);
		// Added on every call, whether or not cooltime has already started.
		userData.HighTouchBonus += AddHighTouchBonus;

		bool goCoolTime = false;
		// Reached only on the call that hits the limit; the stamp starts the ten-minute window
		// UpdateCooltime checks.
		if ( userData.ReactionLimit >= limit ) {
			relationManager.AddRelation( DataCarrier.Instance.GetNowTalk().getExp );
			userData.ReactionMaxtime = DateTimeEx.Now;
			goCoolTime = true;
		}
		ChangeBarActive( true );
		// The bar stays up for EffectDuration seconds, then a delayed DOTween sequence lowers it.
		DOTween.Sequence().SetDelay( EffectDuration ).OnComplete( () => {
			ChangeBarActive( false );
		} );

		SaveSystem.Instance.Save();

		UpdateUI( goCoolTime, false );
	}

	/// <summary>
	/// 現在時刻からクールタイム中か確認する
	/// 上限に達していた場合は見た目数値を上限を超えない範囲で戻して
	/// クールタイム中から抜けることにする
	/// </summary>
	protected virtual void UpdateCooltime() {
		UserData userData = SaveSystem.Instance.SaveData.UserData;
		if ( IsCooltime ) {
			// With a stamp of 12:00, the reset happens on the first check at or after 12:10; the
			// stamp goes back to MinValue and is saved.
			if ( userData.ReactionMaxtime.AddMinutes(10) <= DateTimeEx.Now ) {
				// クールタイムが開けても、触った数を戻すだけにする
				userData.ReactionLimit = 0;
				userData.ReactionMaxtime = System.DateTime.MinValue;
				SaveSystem.Instance.Save();
			}
		}
	}

	/// <summary>
	/// ゲージ更新
	/// </summary>
	/// <param name="goCoolTime"></param>
	/// <param name="immideate"></param>
	private void UpdateUI( bool goCoolTime, bool immideate = false ) {
		gage.Recalculate( goCoolTime, immideate );
	}

	/// <summary>
	/// 広告呼び出し
	/// </summary>
	public void ShowAds() {
		var saveData = SaveSystem.Instance.SaveData;
		// CoolTimeLimit is the number of ad clears left; at 0 only the limit notice is shown.
		if ( saveData.UserData.CoolTimeLimit > 0 ) {
			string[] text = {
				"キャッシュクリア",
                "動画視聴を行なうことで\nクールタイムを解除できます。" +
				"\n\n本日あと{0}回まで\nキャッシュクリア可能。\n\nクールタイム\nあと{1}"
			};
			// Fills {0} with the remaining count converted by StringUtil.ZenkakuFromInt and {1}
			// with the gauge's CoolTimeText.
			text[1] = string.Format( text[1], StringUtil.ZenkakuFromInt(saveData.UserData.CoolTimeLimit), gage.CoolTimeText );
			SingletonMono<DialogSystem>.Instance.Show(
				text,
				new string[] { "動画視聴", "閉じる" },
				(v) => {
					if ( v == 0 ) {
						// Checked again at click time because the cooltime may have ended while
						// the dialog was open.
						if ( SaveSystem.Instance.SaveData.UserData.ReactionLimit >= limit ) {
							// The callback is added before Show so the result reaches EndAds.
							SingletonMono<AdsSystem>.Instance.AddEndCallback( EndAds );
							SingletonMono<AdsSystem>.Instance.Show();
						} else {
							// もしかしたらクールタイムが終わったかも
							SingletonMono<DialogSystem>.Instance.Show(
									new string[] { "クールタイムが終了しています", "クールタイム中のみ\nキャッシュクリアが行なえます。" },
									"OK" );
						}
					}
				} );
		} else {
			string[] text = { "キャッシュクリア", "キャッシュクリア回数が\n上限に達しました。" +
				"\n\n回数のリセットは、\n次回のハイタッチボーナス時に\n行なわれます。" };
			SingletonMono<DialogSystem>.Instance.Show( text, "閉じる" );
		}

		// ダイアログOnを通知
		if( homeUI) homeUI.OnDisplay.Invoke(this, true);
	}

	/// <summary>
	/// 広告が終了して
	/// </summary>
	void EndAds( bool successs ) {
		// On success, zeroes the count, which alone ends IsCooltime, spends one clear, refreshes
		// the gauge and saves.
		if ( successs ) {
			UserData userData = SaveSystem.Instance.SaveData.UserData;
			userData.ReactionLimit = 0;
			userData.CoolTimeLimit--;
			UpdateUI(false);
			SaveSystem.Instance.Save();

			string[] text = { "キャッシュクリア", "キャッシュクリアにより、" +
				"\nデータの蓄積準備が完了しました。\n\nクールタイムを終了します。" };
			SingletonMono<DialogSystem>.Instance.Show( text, "閉じる" );
		} else {
			SingletonMono<DialogSystem>.Instance.Show( AdsSystem.DialogNoAds, "OK" );
		}
	}

	/// <summary>
	/// HomeUIActive切替
	/// </summary>
	public void ChangeDirectionActive( bool active ) {
		directionActive = active;
		OnChangeUiActive();
	}
	/// <summary>
	/// HomeUIActive切替
	/// </summary>
	public void ChangeBarActive( bool active ) {
		barUpActive = active;
		OnChangeUiActive();
	}

	/// <summary>
	/// ダイアログ状態変更によるUIの変化
	/// </summary>
	public override void OnChangeUiActive() {
		var rectTransform = transform as RectTransform;
		// The panel sits at x 0 (0.1 s) while any of the three flags is set, otherwise it slides
		// to -230 (0.3 s).
		if ( UiActive | barUpActive | directionActive ) {
			rectTransform.DOAnchorPosX( 0, 0.1f );
		} else {
			rectTransform.DOAnchorPosX( -230, 0.3f);
		}
	}
}
