using UnityEngine;
using System.Threading;

//=============================================================================
/**
*	広告システム
*/
public class AdsSystem : SingletonMono<AdsSystem>
{

	//-----------------------------------------------------------------------------
	// const

	public static readonly string[] DialogNoAds = new string[]{"通信エラー","動画の再生に\n失敗しました。"};
	public const string DialogNoAdsButton = "OK";

	//-----------------------------------------------------------------------------
	// member

	private const int MaioLimitCount = 8;

	private IAdsService[] services;

	private bool isShowing;
	private int pendingEndResult;

	//-----------------------------------------------------------------------------
	// MonobBehaviour

	protected override void Awake()
	{
		base.Awake();

		if(SingletonMono<AdsSystem>.Instance == this )
		{
			// 表示順番に
			services = new IAdsService[]
			{
				new MaioAds(),	// Maio
				new UnityAds(),	// Unity
			};

			// Adsを初期化
			foreach (IAdsService service in services)
			{
				service.Initialize();
			}
		}
	}

	private void Update()
	{
		int result = Interlocked.Exchange(ref pendingEndResult, 0);
		if(0 < result)
		{
			bool isDone = 1 == result;
			if(endCallback != null)
			{
				Singleton<AndroidSystem>.Instance.ActivityAdapter.SetShowAds(false);
				
				var callback = endCallback;
				endCallback = null;

				isShowing = false;
				callback(isDone);
				SingletonMono<SoundSystem>.Instance.UnPauseBgm();
			}
		}
	}


	//-----------------------------------------------------------------------------
	// public

	/**
	*		広告を見せる
	*/
	public void Show()
	{
		Singleton<AndroidSystem>.Instance.ActivityAdapter.SetShowAds(true);
		SingletonMono<SoundSystem>.Instance.PauseBgm();

		bool isUpdateData = false;

		int startNo = 0;
		SaveSystem           saveSystem = SingletonMono<SaveSystem> .Instance;
		AdsSettings          settings = saveSystem.SaveData.AdsSettings;
		if ( settings.LastAdsTime.DayOfYear != DateTimeEx.Now.DayOfYear )
		{
			settings.Reset();
			isUpdateData = true;
		}
		if(settings.MaioCount >= MaioLimitCount)
		{
			++startNo;
		}

		int i;
		for(i=0; i<services.Length; ++i)
		{
			if(services[(startNo + i) % services.Length].Show(new AdsShowEndCallback(OnShowEnd)))
			{
#if ! DONT_GET_TICKET
				settings.LastAdsTime = DateTimeEx.Now;
#endif
				isUpdateData = true;
				isShowing = true;
				break;
			}
		}

		if( isUpdateData )
		{
			saveSystem.Save();
		}

		// 広告がない場合(Adsシステムがまだ起動してない場合は上記処理に入らないのでここで処理する)
		if( i >= services.Length && null != endCallback)
		{
			Singleton<AndroidSystem>.Instance.ActivityAdapter.SetShowAds(false);

			endCallback(false);
			endCallback = null;
			SingletonMono<SoundSystem>.Instance.UnPauseBgm();
		}
	}
	
	public bool IsShowing {get{return isShowing;}}

	private void OnShowEnd(bool isDone)
	{
		Interlocked.Exchange(ref pendingEndResult, isDone ? 1 : 2);
	}

	//-----------------------------------------------------------------------------
	private event AdsShowEndCallback endCallback;
	
	public void AddEndCallback(AdsShowEndCallback endCallback)
	{
		this.endCallback += endCallback;
	}

}
