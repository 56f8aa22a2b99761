using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class AboutPage : OptionPage
{

	[SerializeField]
	private OptionScene optionScene;
	[SerializeField]
	private OptionTabController tabController;
	[SerializeField]
	private RectTransform tabTarget;

	[SerializeField]
	private SoundSe[] soundSe;

	[SerializeField]
	private GameObject backObject;

	[SerializeField]
	private TextMeshProUGUI versionText;

	void Awake()
	{		
		versionText.text = "\nアプリバージョン:1.0.2";
	}

	public override Animator Enable( PageAnimator.FadeType type )
	{
		tabController.SetTarget( tabTarget );
		return base.Enable( type );
	}

	public override Animator Disable( PageAnimator.FadeType type )
	{
		return base.Disable( type );
	}

	public void OnClick()
	{
		soundSe[ 0 ].Play();

		Disable( FadeType.SlideLeft );
	}

	public override void OnBackButton()
	{
		base.OnBackButton();
		
		soundSe[ 1 ].Play();

		Enable( FadeType.SlideRight );
		DisplayText text = GetComponentInChildren<DisplayText>( true );
		if( text )
		{
			text.OnBack();
		}
	}


	void Update() {
		if ( InputSystem.GetEscapeDown() ) {
			if(InputSystem.RaycastTarget(backObject)){
				optionScene.OnChangeScene();
			}
		}

	}



	////////// レビューページを開く

	// Androidのレビューページのアドレス
	const string ReviewPageUrl_Android = "market://details?id={0}";

	// iOSのレビューページのアドレス
	const string ReviewPageUrl_iOS = "itms-apps://itunes.apple.com/app/id{0}?mt=8";
	public void OnClickReview()
	{
		Debug.Log("OnClickReview");
		#if UNITY_ANDROID
		// パッケージ名を取得
		string bundleIDString = "com.example.memoapp";

		// アドレスを作成
		string urlString = string.Format(ReviewPageUrl_Android, bundleIDString);
		Debug.Log("Androidレビューページ:" + urlString);

		// ストア画面を開く
		Application.OpenURL(urlString);

		// iOSの場合
		#elif UNITY_IOS
		string app_id = "";
		// アドレスを作成
		string urlString = string.Format( ReviewPageUrl_iOS, app_id );

		// レビューページを開く
		Application.OpenURL(urlString);
		#endif
	}
}
