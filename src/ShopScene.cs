/*
 * Runs the shop scene. OnLoad loads the shared ShopParser and queues IAP initialization if it has
 * not finished. OnLoadEnd hands that parser to each shop panel and then starts the shop tutorial.
 * Purchase buys the sub-selector's current product. OnDestroy queues a skin change back to the
 * saved skin when the shown skin differs from it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ShopScene : SceneBase
{
	private const ProductInfo.Types.Category StartType = ProductInfo.Types.Category.Clothes;
	[SerializeField]
	ShopSelector clothSelector;
	[SerializeField]
	ShopSubSelector clothSubSelector;
	[SerializeField]
	ShopCharacter clothCharacter;
	[SerializeField]
	ShopClosetLevel	closetLevel;
	[SerializeField]
	ClosetLevelDetail	closetDetail;
	[SerializeField]
	ClosetDescription	closetDescription;
	[SerializeField]
	ShopLevelUpDialog	levelUpDialog;
	[SerializeField]
	ShopPurchash	purchaser;
	ShopParser		parser;

	[SerializeField]
	ShopHeader	header;
	[SerializeField]
	Image		overlay;

	static LoadSystem.LoadJob	ip;

	protected  override void Awake()
	{
		base.Awake();

		this.parser = new ShopParser();
	}

	private void OnDestroy()
	{
		if( SingletonMono<SaveSystem>.Instance != null)
		{
			UserData userData = SingletonMono<SaveSystem>.Instance.SaveData.UserData;
			// A previewed but unsaved skin would otherwise stay active after leaving the shop; the
			// queued job restores the saved skin, and its check reports done at once.
			if( userData.SkinId != Singleton<SkinSystem>.Instance.NowId)
			{
				SingletonMono<LoadSystem>.Instance.AddLoadJob(
					new LoadFuncData
					(
						()=>{
							Singleton<SkinSystem>.Instance.ChangeSkin( userData.SkinId);
						}
						, ()=>{
							return	true;
						}
					)
				);
			}
		}
	}

	public override void OnLoad(int slotNo)
	{
		base.OnLoad( slotNo);

		this.parser.Load();
		this.clothCharacter.OnLoad();
		// IAPの初期化が終わっていない時は初期化開始
		if( SingletonMono<IAPSystem>.Instance.IsInitialized == false)
		{
			SingletonMono<LoadSystem>.Instance.AddLoadJob( new IAPInitlizer());
		}
	}
	/// <summary>
	/// A load job whose start action begins IAP initialization and resets the wait; it then reports
	/// done once initialization stops or the wait runs out.
	/// </summary>
	private class IAPInitlizer : ILoadData
	{
		private const float	WaitSec = 3.0f;
		private float	sec;
		public LoadSystem.LoadJob	Load { get { return new LoadSystem.LoadJob( Loading);}}
		public Action	LoadStart { get { return new Action( StartLoading);}}

		private void StartLoading()
		{
			this.sec = WaitSec;
			SingletonMono<IAPSystem>.Instance.Initialize( null);
		}

		private bool Loading()
		{
			// 3秒くらいタイムアウトしても良い
			if( SingletonMono<IAPSystem>.Instance.IsInitializing)
			{
				this.sec -= Time.deltaTime;
				// Example: with 3 seconds and about 0.016 seconds per frame, the job keeps waiting
				// for roughly 188 frames before it gives up.
				if( this.sec >= 0.0f)
				{
					return false;
				}
			}
			return true;
		}
	}

	public override void OnLoadEnd()
	{
		base.OnLoadEnd();

		// Each panel gets the parser here, after OnLoad has already called its Load.
		this.purchaser.Init( this.parser);
		this.clothCharacter.Init( this.parser);
		this.closetDescription.Init();
		this.closetLevel.Init( this.parser);
		this.closetDetail.Init( this.parser);
		this.clothSelector.Init( this.parser, ProductInfo.Types.Category.Clothes);
		this.clothSubSelector.Init( this.parser, ProductInfo.Types.Category.Clothes);
		this.levelUpDialog.Init( this.parser);

		SingletonMono<TutorialSystem>.Instance.PlayTutorialEx( TutorialInfo.Ex.TutoEx.Shop);
	}


	public void Purchase()
	{
		if( this.clothSubSelector.NowProduct != null)
		{
			this.purchaser.Purchase( this.clothSubSelector.NowProduct);
		}
	}

	public void OnPurchase()
	{
		header.UpdateInfo();
		this.closetDetail.UpdateUI();
		this.parser.Reset();
	}
	public void OnPurchaseAfter()
	{
		this.clothSubSelector.PurcashUpdate();
	}
}
