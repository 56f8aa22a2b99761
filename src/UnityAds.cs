/*
 * Shows a rewarded video through Unity Ads behind IAdsService. Initialize, on supported platforms
 * only, points the shared ShowOptions at OnResultCallback before starting the SDK. Show keeps the
 * caller's callback while the placement plays, and the result handler reports completion and then
 * drops it so it fires once per show.
 */
using UnityEngine;
using UnityEngine.Advertisements;

//=============================================================================
/** 
*   広告システム Unity版
*   
*   ref:
*          https://unity3d.com/jp/services/ads/
*/
public class UnityAds : IAdsService
{

	//-----------------------------------------------------------------------------
	// const

	private const string GameId = "YOUR_UNITY_ADS_GAME_ID";
	private const string PlacementId = "rewardedVideo";


	//-----------------------------------------------------------------------------
	// member
	AdsShowEndCallback adEndCallback = null;
	ShowOptions options = new ShowOptions();
	

	//-----------------------------------------------------------------------------
	// IAdsService

	public void Initialize()
	{
		if (Advertisement.isSupported)
		{
			options.resultCallback = OnResultCallback;
			Advertisement.Initialize(GameId, false);
		}
	}


	//-----------------------------------------------------------------------------
	// public
	public bool Show(AdsShowEndCallback endCallback)
	{
		if(Advertisement.IsReady(PlacementId))
		{
			Debug.Log("UnityAdsShow");
			
			// Set only when a show actually starts; a false return leaves any earlier callback
			// unchanged.
			adEndCallback = endCallback;
			Advertisement.Show(PlacementId, options);
			return true;
		}
		return false;
	}


	//-----------------------------------------------------------------------------
	// private
	private void OnResultCallback(ShowResult result)
	{
		if(adEndCallback != null)
		{
			// Any result other than Finished, such as a skip or failure, reports false.
			adEndCallback(result == ShowResult.Finished);
			adEndCallback = null;
		}
	}

}
