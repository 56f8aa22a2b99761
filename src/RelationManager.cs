/*
 * Tracks the character's relation value against the current talk's required amount, moves and
 * fills a gauge with DOTween, and runs the level-up chain. After loading, OnLoadEnd sets the
 * displayed value and shows or hides the gauge. It then calls CheckGetLevelupBonus, which writes
 * pending level rewards into save data and opens the reward dialog. AddRelation stores gains and
 * queues an ExpDirection. OnStartEvolution plays a talk, after which OnEvolution registers a load
 * job that levels up and saves. Load-end callbacks then chain talks, a possible LastDirection and
 * tutorials. The shared tween field lets each new gauge move first finish the running one.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 親密度管理クラス
/// </summary>
public class RelationManager : HomeUIBase {
	// ----- public elements -----

	/// <summary>親密度遅延を入れる秒数</summary>
	const float AddRelationSecond = 10.0f;
	/// <summary>親密度上昇エフェクトの表示時間</summary>
	const float EffectDuration = 1.0f;
	/// <summary>ハイタッチボーナス加算値</summary>
	const int AddHighTouchBonus = 2;

	/// <summary>表示ポジション（左）</summary>
	const float EnablePosX = -35.0f;
	/// <summary>表示ポジション（外側）</summary>
	const float DisablePosX = 52.0f;
	/// <summary>ゲージ移動時間</summary>
	const float GageDuration = 0.2f;
	/// <summary>ダイアログ元</summary>
	const string RewardTitle = "情報蓄積 完了";
	/// <summary>ダイアログ元</summary>
	const string RewardDescription = "報酬を獲得しました。";
	/// <summary>ダイアログ元</summary>
	const string RewardButton = "OK";
	/// <summary>ダイアログ元</summary>
	const string RewardItem = "{1}{0}";
	/// <summary>ダイアログ元</summary>
	const string RewardProduct = "新商品入荷";

	// ----- private elements -----

	/// <summary>ゲームシーンパース</summary>
	[SerializeField] private GameSceneParser parser;
	/// <summary>ゲージ</summary>
	[SerializeField] private RectTransform gage;
	/// <summary>ゲージ中身</summary>
	[SerializeField] private RectTransform gageFill;
	/// <summary>会話マネージャ</summary>
	[SerializeField] private TalkManager talkManager;
	/// <summary>進化時イベント</summary>
	[SerializeField] private UnityEvent onEvolution;
	/// <summary>プレゼント演出など</summary>
	[SerializeField] private HomeDirector director;
	/// <summary>メニュー</summary>
	[SerializeField] private Menu menu;
	/// <summary>キャラ権限でナゼナゼされている商品たち</summary>
	[SerializeField] private GameObject[] disableObjs;
	/// <summary>プレゼントダイアログ</summary>
	[SerializeField] private RewardDialog rewardDialog;

	/// <summary>進化後に通知</summary>
	private UnityEvent onAfterEvolution = new UnityEvent();

	/// <summary>イベント</summary>
	private GetEvent[] getEvents;

	/// <summary>表示用親密度</summary>
	private int showRelation = 0;
	/// <summary>表示用親密度プロパティ</summary>
	public int ShowRelation {
		get { return showRelation; }
		set {
			showRelation = value;
			// Clamps into 0..mustExp of the current talk, so a saved relation above the threshold
			// only fills the gauge to full; every assignment also redraws the fill.
			showRelation = Mathf.Clamp(showRelation, 0, DataCarrier.Instance.GetNowTalk().mustExp);
			UpdateEffect();
		}
	}

	/// <summary>進化時のロックか</summary>
	public bool IsEvolution {
		get {
			var saveData = SaveSystem.Instance.SaveData.CharacterData;
			int relationMax = DataCarrier.Instance.GetNowTalk().mustExp;
			// True only while relation has reached the threshold, the level is below 11 and no
			// evolution is running; isEvolutionExecute blocks a second chain until the load job
			// clears it.
			return (saveData.Relation >= relationMax) && (saveData.NowRelationLevel < 11)
				&& (!isEvolutionExecute);
		}
	}
	/// <summary>進化時にロックしたか</summary>
	private bool isEvolutionExecute = false;

	/// <summary>進化時に呼ばれるイベント</summary>
	public UnityEvent OnAfterEvolutionEvent {
		get { return onAfterEvolution; }
	}

	public Transform GetTopWorldPositionObj { get { return gageFill; } }

	/// <summary>ゲージ変化アニメーション</summary>
	private Tweener tween = null;
	/// <summary>HomeUI</summary>
	private bool directionActive = false;
	
	/// <summary>プレゼント受け取りダイアログ</summary>
	public RewardDialog RewardDialog { get { return rewardDialog; } }

	/// <summary>
	/// 起動
	/// </summary>
	void Awake() {
		// Built in Awake because a field initializer can't reference instance methods.
		getEvents = new GetEvent[]{ GetItem, GetProduct, GetFunction };
		// Save data is first read in OnLoadEnd, registered here to run when loading ends.
		SingletonMono<LoadSystem>.Instance.AddLoadEndCallBack(OnLoadEnd, 1);
	}

	/// <summary>
	/// ロードが終わった
	/// </summary>
	private void OnLoadEnd() {
		var saveData = SaveSystem.Instance.SaveData;
		// Going through the property clamps the saved value and draws the fill before the gauge
		// moves.
		ShowRelation = saveData.CharacterData.Relation;

		// A current ExpDirection keeps the gauge shown even below the threshold and switches the
		// talk to the UIEvent line.
		bool isExpDirection = (director != null) && director.CheckCurrentDirection(typeof(ExpDirection));

		// レベルが足りてのボーナス保持中か確認
		int relationMax = DataCarrier.Instance.GetNowTalk().mustExp;
		// Example: with mustExp 100 and saved relation 120, ShowRelation becomes 100 and the gauge
		// slides in; with 40 and no ExpDirection it slides out.
		if (ShowRelation >= relationMax || isExpDirection)
			Enable();
		else
			Disable();

		// レベルで受けられるプレゼントをチェックして保持
		bool isBonus = CheckGetLevelupBonus(v => {
			// Passed to the reward dialog, or called with 0 when the level has no present, to pick
			// which talk starts next.
			var identifier = CharaInfo.Talk.Identifier.Normal;
			int index = 0;

			if (isExpDirection) {
				identifier = CharaInfo.Talk.Identifier.UIEvent;
				index = 1;
			} else {
				var reaction = FindObjectOfType<ReactionManager>();
				// A reaction still on cooldown swaps the normal greeting for the no-reaction talk;
				// an ExpDirection overrides both.
				if (reaction != null && reaction.IsCooltime) {
					identifier = CharaInfo.Talk.Identifier.NoReaction;
					index = 0;
				}
			}

			talkManager.Play(identifier, index);
		});

		// プレゼント受け取りがなかった＆経験値用の演出中なら直ちに会話を始める
		if (!isBonus && isExpDirection && saveData.CharacterData.Relation >= relationMax) {
			var identifier = CharaInfo.Talk.Identifier.UIEvent;
			int index = 1;

			talkManager.Play(identifier, index);
		}
	}

	/// <summary>
	/// レベルが足りてのボーナス保持中か確認
	/// </summary>
	public bool CheckGetLevelupBonus(DialogSystem.SelectCallback cb = null) {
		// Returns true whenever a level bonus is due, even if that level has no presents; false
		// means nothing was granted and cb is never called.
		var saveData = SaveSystem.Instance.SaveData;
		var charaData = saveData.CharacterData;
		int relationMax = DataCarrier.Instance.GetNowTalk().mustExp;
		int currentLevel = charaData.RelationLevel;

		// レベルが足りてのボーナス保持中か確認
		if (ShowRelation >= relationMax
			&& charaData.NowRelationLevel == currentLevel //進化完了を確認
			&& !saveData.CharacterData.GetRelationLevelBonus[currentLevel])   //ボーナス受け取り済みでないか確認
		{
			// レベルで受けられるプレゼントをチェック
			var relationList = parser.Relations;
			// A level missing from the parsed table or with no present types counts as due but
			// grants nothing, and its bonus flag stays unset.
			if (relationList.ContainsKey(currentLevel) && relationList[currentLevel].presentType.Length > 0) {
				// ダイアログに渡す数情報を初期化
				var rewardInfo = new RewardDialog.RewardItemInfo();
				// プレゼントをもらった際のセーブデータへの登録
				var param = relationList[currentLevel];
				for (int i = 0, iMax = param.presentType.Length; i < iMax; ++i) {
					// Items are added to save data and also copied into the dialog's count fields;
					// ids 0 to 4 each fill their own field, and a repeated id keeps the last
					// amount.
					if (param.presentType[i] == RelationInfo.Relation.PresentType.Item) {
						// アイテム取得処理
						if (param.presentId[i] == 0)
							rewardInfo.memoryCount = param.presentNum[i];
						if (param.presentId[i] == 1)
							rewardInfo.ticketCount = param.presentNum[i];
						if (param.presentId[i] == 2)
							rewardInfo.item1Count = param.presentNum[i];
						if (param.presentId[i] == 3)
							rewardInfo.item2Count = param.presentNum[i];
						if (param.presentId[i] == 4)
							rewardInfo.item3Count = param.presentNum[i];
						// アイテム取得処理
						var itemId = (ItemInfo.Item.ID)param.presentId[i];
						saveData.ItemData.AddItem(itemId, param.presentNum[i]);

					} else if (param.presentType[i] == RelationInfo.Relation.PresentType.Function) {
						// 機能取得処理
						var productData = SaveSystem.Instance.SaveData.ProductData;
						// Function rewards are added only if the unlock key is missing, so the
						// letter flag is set only on the first unlock.
						if (!productData.HasItemUnlockKey(ProductInfo.Item.Contains.Function, param.presentId[i])) {
							productData.AddItemUnlockKey(ProductInfo.Item.Contains.Function, param.presentId[i]);
							if (param.presentId[i] == 50020)
								rewardInfo.receiveLetter = true;
						}
					}
				}
				// プレゼント取得済み情報を保存
				// 親密度をゼロに戻す
				if (currentLevel == 11) {
					// At level 11 the relation resets to zero instead of setting the bonus flag;
					// the gauge slides out and the displayed value follows the saved zero only
					// when that tween completes.
					charaData.Relation = 0;
					TweenKill();
					tween = gage.DOAnchorPosX(DisablePosX, GageDuration).OnComplete(() => {
						ShowRelation = SaveSystem.Instance.SaveData.CharacterData.Relation;
					});
				} else {
					// Marking the level stops later calls from granting the same rewards again.
					saveData.CharacterData.GetRelationLevelBonus[currentLevel] = true;
				}
				// Saves once, after every present and the flag are written.
				SaveSystem.Instance.Save();

				// プレゼント受け取りダイアログ表示
				rewardDialog.Open( rewardInfo, cb );
				// メニューのUI更新
				if ( menu != null )
					menu.UpdateUI();
			} else if ( cb != null ) {
				cb(0);
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// 途中キャンセル可能なアニメなら処理
	/// </summary>
	void TweenKill() {
		// Kill(true) completes the running tween, so its OnComplete still fires before a new move
		// starts, for example the level-11 reset refresh.
		if ( (tween != null) && tween.IsPlaying() )
			tween.Kill(true);
	}

	/// <summary>
	/// 親密度ゲージが見える状態にする
	/// </summary>
	public void Enable() {
		TweenKill();
		tween = gage.DOAnchorPosX(EnablePosX, GageDuration).SetEase(Ease.OutQuad);
	}

	/// <summary>
	/// 親密度ゲージが非表示になる
	/// </summary>
	public void Disable() {
		// レベルが足りていなければ最初に非表示状態に更新
		int relationMax = DataCarrier.Instance.GetNowTalk().mustExp;
		// Below the threshold the gauge slides out; at or above it nothing happens, so a full
		// gauge stays visible while a level-up is pending.
		if (ShowRelation < relationMax) {
			TweenKill();
			tween = gage.DOAnchorPosX(DisablePosX, GageDuration);
		}
	}

	/// <summary>
	/// 進化前の状態か確認する
	/// </summary>
	public static bool IsMaxRelation() {
		// Without a save system the check logs a warning and reports false instead of reading save
		// data.
		if (!SingletonMono<SaveSystem>.Instance) {
			Debug.LogWarning("親密度取得できず");
			return false;
		} else {
			return SingletonMono<SaveSystem>.Instance.SaveData.CharacterData.RelationLevel >= 11;
		}
	}

	/// <summary>
	/// 上昇してきたエフェクトを更新（0～1の割合）
	/// </summary>
	private void UpdateEffect() {
		int relationMax = DataCarrier.Instance.GetNowTalk().mustExp;
		float rate = 0.0f;
		// A zero threshold would divide by zero, so the fill is drawn full; otherwise 30 of 120
		// sets the fill's top anchor to 0.25.
		if ( relationMax > 0 ) {
			rate = (float)showRelation / relationMax;
		} else {
			rate = 1.0f;
		}
		var anchorMax = new Vector2(gageFill.anchorMax.x, rate);
		gageFill.anchorMax = anchorMax;
	}

	/// <summary>
	/// 親密度を設定
	/// </summary>
	public void AddRelation( int relation ) {
		if ( relation == 0 ) return;

		// 親密度上昇
		var saveData = SaveSystem.Instance.SaveData;
		var charaData = saveData.CharacterData;
		int addVal = relation;
		// The bonus is a percentage truncated toward zero: 10 with ExpBonus 25 gives 10 + 2 = 12;
		// negative gains skip the ExpDirection but are still stored.
		addVal += (int)(addVal * charaData.ExpBonus / 100f);
		if( addVal > 0 ) {
			HomeDirector.Add( new ExpDirection( addVal, charaData.ExpBonus / 100f, charaData.Relation ) );
		}
		charaData.Relation += addVal;
		// Every non-zero call adds AddHighTouchBonus, whatever the sign of the gain.
		saveData.UserData.HighTouchBonus += AddHighTouchBonus;
		SaveSystem.Instance.Save();
	}

	/// <summary>
	/// 進化開始
	/// </summary>
	public void OnStartEvolution() {
		if ( IsEvolution ) {
			// Setting the flag first makes IsEvolution false at once, so repeated calls during the
			// talk do nothing.
			isEvolutionExecute = true;
			// CharaEventを再生
			DataCarrier.Instance.IsInEvolutionEvent = true;
			talkManager.Play( CharaInfo.Talk.Identifier.Evolution, 2, false, OnEvolution);
		}
	}

	/// <summary>
	/// 進化時イベント
	/// </summary>
	void OnEvolution() {
		// 進化時ロードジョブを登録
		SingletonMono<LoadSystem>.Instance.AddLoadJob(new LoadFuncData( () => {
			// The job clears the lock, levels up and saves, then redraws and hides the gauge
			// against the threshold that GetNowTalk now returns.
			isEvolutionExecute = false;
			AddRelationData();
			ShowRelation = SaveSystem.Instance.SaveData.CharacterData.Relation;
			Disable();
		}, () => true));
		
		onEvolution.Invoke();

		// 進化分岐
		var charaData = SaveSystem.Instance.SaveData.CharacterData;
		// When NowRelationLevel has caught up with RelationLevel, the system-level path plays two
		// evolution talks; otherwise one.
		if (charaData.NowRelationLevel >= charaData.RelationLevel) {
			// 最初のシステム進化
			SingletonMono<LoadSystem>.Instance.AddLoadEndCallBack(OnAfterEvolutionSystemLevel, 0);
		} else {
			// 親密度が上がった際
			SingletonMono<LoadSystem>.Instance.AddLoadEndCallBack(OnAfterEvolution, 0);
		}
	}

	/// <summary>
	/// 進化後イベント
	/// </summary>
	void OnAfterEvolution() {
		talkManager.Play(CharaInfo.Talk.Identifier.Evolution, 0, false, CheckLevelMaxDirection);
	}

	/// <summary>
	/// 進化後イベント
	/// </summary>
	void OnAfterEvolutionSystemLevel() {
		
		// Plays evolution talk 0 then talk 1, running the level-max check after the second.
		talkManager.Play(CharaInfo.Talk.Identifier.Evolution, 0, false, () => {
			talkManager.Play(CharaInfo.Talk.Identifier.Evolution, 1, false, CheckLevelMaxDirection);
		});
	}

	/// <summary>
	/// レベルマックス演出
	/// </summary>
	void CheckLevelMaxDirection() {
		// Clears the flag set in OnStartEvolution before any direction or tutorial starts.
		DataCarrier.Instance.IsInEvolutionEvent = false;
		var charaData = SaveSystem.Instance.SaveData.CharacterData;
		// At level 11 or above, the tutorial check waits until the LastDirection callback fires.
		if (charaData.NowRelationLevel >= 11) {
			HomeDirector.Add(new LastDirection());
			director.AddCallbackToLastDirection(CheckTutorialEx);
		} else {
			CheckTutorialEx();
		}
	}
	
	/// <summary>
	/// チュートリアルExを確認
	/// </summary>
	void CheckTutorialEx() {
		var charaData = SaveSystem.Instance.SaveData.CharacterData;
		// コンシェルジュ紹介チュートリアル
		if (charaData.RelationLevel == 2) {
			SingletonMono<TutorialSystem>.Instance.PlayTutorialEx(TutorialInfo.Ex.TutoEx.Concierge);
		}

		// The tutorial is offset by level: level 2 plays Concierge and Direction + 0, level 4
		// plays Direction + 2, and levels below 2 play none.
		int currentRelation = charaData.RelationLevel - 2;
		if (currentRelation >= 0) {
			SingletonMono<TutorialSystem>.Instance.PlayTutorialEx(TutorialInfo.Ex.TutoEx.Direction + currentRelation);
        }
    }

	/// <summary>
	/// 進化時のデータを登録
	/// </summary>
	void AddRelationData() {
		var userData = SaveSystem.Instance.SaveData.UserData;
		var charaData = SaveSystem.Instance.SaveData.CharacterData;
		charaData.LevelUp();

		SaveSystem.Instance.Save();
		// Listeners of OnAfterEvolutionEvent run only after the new level is saved.
		onAfterEvolution.Invoke();
	}
	
	/// <summary>
	/// アイテム
	/// </summary>
	private string GetItem(int id, int value) {
		var itemId = (ItemInfo.Item.ID)id;
		var itemData = SaveSystem.Instance.SaveData.ItemData;
		itemData.AddItem(itemId, value);
		// RewardItem puts the amount first, so value 3 yields "3" followed by the item name.
		return string.Format(RewardItem, itemData.GetItemName(itemId), value);
	}

	/// <summary>
	/// 商品
	/// </summary>
	private string GetProduct(int id, int value) {
		var productData = SaveSystem.Instance.SaveData.ProductData;
		// An owned product returns an empty string; otherwise the key given by value is unlocked
		// and the product text returned.
		if (!productData.HasProduct(id)) {
			productData.AddProductUnlockKey(value);
			return RewardProduct;
		} else {
			return string.Empty;
		}
	}

	/// <summary>
	/// 機能
	/// </summary>
	private string GetFunction(int id, int value) {
		var productData = SaveSystem.Instance.SaveData.ProductData;
		// An existing unlock key returns an empty string; id 50020 returns its own text instead of
		// the product text.
		if (!productData.HasItemUnlockKey(ProductInfo.Item.Contains.Function, id)) {
			productData.AddItemUnlockKey(ProductInfo.Item.Contains.Function, id);
			if (id == 50020)
				return "セイからの重要な手紙";
			else
				return RewardProduct;
		} else {
			return string.Empty;
		}
	}

	/// <summary>
	/// ダイアログ状態変更によるUIの変化
	/// </summary>
	public void ChangeDirectionActive(bool active) {
		directionActive = active;
		OnChangeUiActive();
	}

	/// <summary>
	/// ダイアログ状態変更によるUIの変化
	/// </summary>
	public override void OnChangeUiActive() {
		var rectTransform = transform as RectTransform;
		// Either flag slides the panel to x 0 over 0.1 s; only when both are off does it move to x
		// 90 over GageDuration.
		if (UiActive | directionActive) {
			rectTransform.DOAnchorPosX(0, 0.1f);
		} else {
			rectTransform.DOAnchorPosX(90, GageDuration);
		}
	}

	/// <summary>報酬取得処理</summary>
	private delegate string GetEvent(int id, int value);
}
