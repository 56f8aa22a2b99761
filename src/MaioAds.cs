/*
 * Adapts the Maio SDK to IAdsService: Initialize subscribes to its initialized, finished and
 * failed events before starting it, Show plays an ad in the zone when the SDK can show one, and
 * the finish or failure event reports the result once through the stored callback. isPlay ties the
 * events to a show started here and blocks a second show until one ends.
 */
using UnityEngine;

//=============================================================================
/**
*	広告システム Maio版
*   
*   ref: 
*          http://maio.jp/sdk/android/?   Android
*          http://maio.jp/sdk/ios/?       iOS
*/
public class MaioAds : IAdsService
{
	//-----------------------------------------------------------------------------
	// const

	private const string MaioMediaId = "YOUR_MAIO_MEDIA_ID";
	private const string MaioZoneId = "YOUR_MAIO_ZONE_ID";
	

	//-----------------------------------------------------------------------------
	// member

	private bool isInitialized;
	private bool isInitializeError;
	private bool isPlay;
	private AdsShowEndCallback adEndCallback = null;


	//-----------------------------------------------------------------------------
	// IAdsService

	public void Initialize()
	{
		Maio.OnInitialized += OnInitializedEvent;
		Maio.OnFinishedAd += OnFinishedAd;
		Maio.OnFailed += OnFailedEvent;

		Reset();
	}


	//-----------------------------------------------------------------------------
	// private

	private void Reset()
	{
		isInitialized = false;
		isInitializeError = false;
		
		Maio.Start(MaioMediaId);
	}


	//-----------------------------------------------------------------------------
	// public

	public bool Show(AdsShowEndCallback endCallback)
	{
		AdsSettings settings = SingletonMono<SaveSystem>.Instance.SaveData.AdsSettings;

		if ( ! isPlay && Maio.CanShow(MaioZoneId))
		{
			Debug.Log("MaioAdsShow");

			adEndCallback = endCallback;
			isPlay = true;
			Maio.Show(MaioZoneId);
			// The daily count goes into save data here, but saving is left to the caller; once it
			// reaches its limit, AdsSystem tries Maio last.
			settings.MaioCount = settings.MaioCount + 1;
			return true;
		}

		return false;
	}
	
	private void OnInitializedEvent()
	{
		isInitialized = true;
	}
	
	private void OnFinishedAd(string zoneId, int playtime, bool skipped, string rewardParam)
	{
		if (isPlay)
		{
			if(adEndCallback != null)
			{
				// Reports success even when the ad was skipped, then drops the callback so it
				// fires only once.
				adEndCallback(true);
				adEndCallback = null;
			}
			isPlay = false;
		}
	}
	
	private void OnFailedEvent(string zoneId, Maio.FailReason reason)
	{
		if (!isInitialized)
		{
			isInitializeError = true;
		}
		if (isPlay)
		{
			if(adEndCallback != null)
			{
				adEndCallback(false);
				adEndCallback = null;
			}
			isPlay = false;
		}
	}
}
