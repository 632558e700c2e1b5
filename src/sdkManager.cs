/*
 * Singleton, created on first use, that picks one debugSdk implementation in initSdk and forwards
 * ad and reporting calls to it. initSdk must run before the forwarding calls, except
 * reportGameEvent, which skips a missing SDK. showVideoAd grants the reward at once off mobile. On
 * mobile it wraps the callback, so a success first reports a video_prize event with the ad point,
 * then runs the callback, then preloads the next ad.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = Scripts.Utils.Debug;

public class sdkManager
{
    private static sdkManager _instance;
    private debugSdk _sdk;
    private string _adPoint;
    private Action _succFunc;
	public sdkManager()
	{}
	
	public static sdkManager Instance
	{
		get { return _instance ?? (_instance = new sdkManager()); }
	}

	public void initSdk()
	{
		// With openFacebook set, the default SDK stands in, as no Facebook SDK is part of the game.
		if (Common.commonNum.openFacebook)
		{
			Debug.Log("FacebookSdk");
			_sdk = new debugSdk();
		}
		else if (Common.commonNum.useByteDanceSdk)
		{
            Debug.Log("ByteDanceSdk");
			_sdk = new ByteDanceSdk();
        }
        else
        {
            Debug.Log("defaultSdk");
            _sdk = new debugSdk();
        }
        _sdk.initSdk();
	}

    public void preLoadVideoAd()
    {
        _sdk.preLoadVideoAd();
    }

    public void showVideoAd(string adPoint, Action succFunc)
	{
		Debug.Log("show ad1");
		if (!PlatformManager.Instance.IsMobile())
		{
			succFunc();
			return;
		}
		// These are kept for succFuncVideoAd. A second showVideoAd before the first succeeds
		// overwrites them, so the event and callback follow the later request.
		_adPoint = adPoint;
		_succFunc = succFunc;
        _sdk.showVideoAd(adPoint, () =>
		{
			succFuncVideoAd();
			preLoadVideoAd();
		});
	}
	
	/// <summary>
	/// Reports with whatever ad point was stored last, then calls the stored callback. Calling it
	/// before any showVideoAd leaves _succFunc unset.
	/// </summary>
	public void succFuncVideoAd()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("prizeName", _adPoint);
        sdkManager.Instance.reportGameEvent("video_prize", param);
        _succFunc();
    }
    
    public void preLoadInterstitialAd()
    {
        _sdk.preLoadInterstitialAd();
    }
    public void showInterstitialAd()
    {
        _sdk.showInterstitialAd();
    }

    public void showBannerAd()
    {
        _sdk.showBannerAd();
    }

    public void reportGameEvent(string eventName,Dictionary<string,object> eventParam = null)
    {
        if (eventParam != null)
        {
            foreach (var key in eventParam.Keys)
            {
                Debug.Log("report  " + eventName + "  " + key + "  " + eventParam[key]);
            }    
        }
        
        if (_sdk != null)
        {
            _sdk.reportGameEvent(eventName, eventParam);
        }
    }

    public void reportCustomGameEvent(object eventId, params object[] args)
    {
        // The args array is handed on as the params array itself, not wrapped again, so the SDK
        // sees the same entries.
        _sdk.reportCustomGameEvent(eventId, args);
    }

}
