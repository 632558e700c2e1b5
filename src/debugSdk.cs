/*
 * Base SDK whose methods do nothing, except showVideoAd. That method stores the ad point and
 * callback and invokes the callback at once, so rewards are granted without showing any ad.
 * sdkManager uses it when no specific SDK is selected, and ByteDanceSdk overrides each of its
 * methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class debugSdk
{
    public Action _succFunc;
    public string _adPoint;
    public virtual void initSdk(){}
    public virtual void preLoadVideoAd(){}
    public virtual void showVideoAd(string adPoint,Action succFunc){
        _adPoint = adPoint;
        _succFunc = succFunc;
        _succFunc();
    }
    public virtual void preLoadInterstitialAd(){}
    public virtual void showInterstitialAd(){}
    public virtual void showBannerAd(){}
    public virtual void reportGameEvent(string eventName,Dictionary<string,object> eventParam = null){}
    public virtual void reportCustomGameEvent(object eventId,params object[] args){}
}
