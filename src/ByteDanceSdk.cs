/*
 * Sends game events and reward-video requests to a native Android bridge class. Custom events
 * become a report record: a dash-separated report id plus the player's level, register time and
 * user id, serialized to JSON and posted through the bridge. Named events go to the bridge's event
 * call with their parameters as JSON. Both report paths return at once when the commonNum flag for
 * this SDK is off. Video ads are loaded and shown through SDKWrapper.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ByteDanceSdk : debugSdk
{
    private List<string> eventArr;
    public ByteDanceSdk()
	{
        var list = new List<string>();
        list.Add("level_up");
        list.Add("property_up");
        list.Add("unlock_disaster");
        list.Add("unlock_house");
        list.Add("video_prize");
        list.Add("chapter_progres");
        list.Add("diamond_count");
        list.Add("gold_count");

        eventArr = list;
	}

    public override void initSdk()
    {
        // The only startup work is a first video preload, so sdkManager.initSdk starts an ad
        // loading as soon as this SDK is chosen.
        preLoadVideoAd();
    }

    /// <summary>
    /// eventId must be a boxed YYEventId, or the cast in the switch throws. args must hold as many
    /// entries as the chosen case reads.
    /// </summary>
    public override void reportCustomGameEvent(object eventId, params object[] args)
    {
        if (!Common.commonNum.useByteDanceSdk)
        {
            return;
        }
       
        var jniJavaClass = new AndroidJavaClass("com.mirilia.crazygod.util.JNI");
        
        ReportData data = default(ReportData);
        data.gameId = 53;
        
        // Any event id without a case leaves reportId at its default and still posts the record
        // with the player fields.
        switch ((YYEventId)eventId)
        {
            case YYEventId.EnterGame:
                data.reportId = "01";
                break;
            case YYEventId.Online:
                data.reportId = "02";
                break;
            case YYEventId.Section:
                // 03
                // 25
                // 00001
                data.reportId = "03-" + args[0] + "-" + args[1].ToString().PadLeft(5,'0');
                break;
            case YYEventId.Guide:
                // 04
                // 03
                // 001
                data.reportId = "04-" + "01" + "-" + args[0].ToString().PadLeft(3,'0');
                break;
            case YYEventId.VideoAdShow:
                // 06
                // 00
                data.reportId = "06-" + "00" + "-" + "YOUR_AD_SLOT_ID";
                break;
            case YYEventId.VideoAdPlay:
                // 06
                // 01
                data.reportId = "06-" + "01" + "-" + "YOUR_AD_SLOT_ID";
                break;
            case YYEventId.VideoAdPlayComplete:
                // 06
                // 02
                data.reportId = "06-" + "02" + "-" + "YOUR_AD_SLOT_ID";
                break;
            case YYEventId.PlayerLevelUp:
                // 07
                // 010
                data.reportId = "07-" + args[0].ToString().PadLeft(3,'0');
                break;
            default:
                break;
        }
        data.level = Player.GetInstance().getLevel();
        data.registerTime = Player.GetInstance().getRegisterTime();
        data.userId = Player.GetInstance().getUserId();

        Debug.LogFormat("reportGameEvent => data:{0}", Scripts.Utils.Debug.ParseJson(data));

        // The same JSON is built a second time for the post. Dispose then releases the Java class
        // reference made for this call.
        jniJavaClass.CallStatic("httpPostData", "https://manage.reporting.example/report", Scripts.Utils.Debug.ParseJson(data));
        jniJavaClass.Dispose();
    }

    public override void reportGameEvent(string eventName, Dictionary<string, object> eventParam)
    {
        if (!Common.commonNum.useByteDanceSdk)
        {
            return;
        }
        var jniJavaClass = new AndroidJavaClass("com.mirilia.crazygod.util.JNI");
        jniJavaClass.CallStatic("gameEvent",eventName,Scripts.Utils.Debug.ParseJson(eventParam));
        jniJavaClass.Dispose();
    }

    public override void preLoadVideoAd()
    {
        SDKWrapper.Instance.LoadRewardVideoAd();
    }

    public override void showVideoAd(string adPoint, Action succFunc)
    {
        UnityEngine.Debug.Log("showVideoAd");
        _adPoint = adPoint;
        _succFunc = succFunc;
        // The lambda reads _succFunc when the ad succeeds, not when it is requested. A later
        // showVideoAd call made before this ad closes replaces the callback this lambda runs. The
        // completion event is reported only after the callback returns.
        SDKWrapper.Instance.ShowRewardVideoAd(adPoint, () =>
        {
            _succFunc();
            
            sdkManager.Instance.reportCustomGameEvent(YYEventId.VideoAdPlayComplete);
        });
        // The play event is reported right after the ad is requested, before any result arrives.
        sdkManager.Instance.reportCustomGameEvent(YYEventId.VideoAdPlay);
    }

    public override void preLoadInterstitialAd()
    {
        
    }

    public override void showInterstitialAd()
    {
        
    }

    public override void showBannerAd()
    {
        
    }

}
