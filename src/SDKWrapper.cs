/*
 * Unity singleton component that passes reward-video and player-data calls to a native Android
 * bridge class. It receives JSON messages back in MessageHandler, where FunctionName selects the
 * action. The success callback from ShowRewardVideoAd waits in a static field until an
 * onVideoAdClose message arrives. Outgoing calls return at once when the commonNum flag for the
 * SDK is off.
 */
using System;
using DoozyUI;
using ScriptsNew.NewHand;
using Scripts.Utils;
using UnityEngine;
using Debug = Scripts.Utils.Debug;

public class SDKWrapper : MonoBehaviour
{
    /// <summary>
    /// This value is serialized to JSON for the bridge's reportPlayerInfo call.
    /// </summary>
    struct SimplePlayerData
    {
        public bool isCreate;
        public int level;
    }
    
    private static SDKWrapper instance;

    /// <summary>
    /// Reuses a SDKWrapper found in the scene, or else creates a GameObject named "SDKWrapper" with
    /// one attached. The log line runs on every access.
    /// </summary>
    public static SDKWrapper Instance
    {
        get
        {
            Debug.Log("intialize SDKWrapper");
            if (instance == null)
            {
                instance = (SDKWrapper)FindObjectOfType(typeof(SDKWrapper));

                if (instance == null)
                {
                    instance = new GameObject("SDKWrapper").AddComponent<SDKWrapper>();
                }
            }
            return instance;
        }
    }
    
    /// <summary>
    /// Only one pending callback is held. Each ShowRewardVideoAd replaces it, and it is not cleared
    /// after use.
    /// </summary>
    private static Action onRewardVideoAdSucceedCallback;

    private void OnDestroy()
    {
    }

    private void OnApplicationPause(bool pauseStatus)
    {
    }

    public void MessageHandler(string message)
    {
        Debug.Log("MessageHandler => message:" + message);
        MessageContent jsonObject =
            Newtonsoft.Json.JsonConvert.DeserializeObject<MessageContent>(message);

        string functionName = jsonObject.FunctionName;

        // Unrecognised FunctionName values are ignored. The IsShowing check keeps a second exit
        // box from stacking.
        if (functionName == "showExitConfirmBox")
        {
            if (!ExitConfirmAlertBox.IsShowing)
            {
                new ExitConfirmAlertBox().Show();
            }
        }
        else if (functionName == "onVideoAdClose")
        {
            onRewardVideoAdSucceedCallback();
        }
        else if (functionName == "onVideoAdError")
        {
            // Shows a tip saying the video has not finished loading. The stored callback is left
            // untouched.
            TipsManager.Instance.PopupTransitionTips("视频未加载完成");
        }
    }

    public void ReportPlayerData(bool isCreate,int level)
    {
        if (!Common.commonNum.useByteDanceSdk)
        {
            return;
        }

        var jniJavaClass = new AndroidJavaClass("com.mirilia.crazygod.util.JNI");

        SimplePlayerData playerData;
        playerData.isCreate = isCreate;
        playerData.level = level;

        Debug.Log("ReportPlayerData => data:" + playerData);

        jniJavaClass.CallStatic("reportPlayerInfo", Debug.ParseJson(playerData));
        jniJavaClass.Dispose();
    }

    public void LoadRewardVideoAd()
    {
        if (!Common.commonNum.useByteDanceSdk)
        {
            return;
        }
        
        var jniJavaClass = new AndroidJavaClass("com.mirilia.crazygod.util.JNI");
        
        // Preloading always uses the fixed ad point "point", whatever ad point is later shown.
        jniJavaClass.CallStatic("preLoadVideoAd", "point");
        jniJavaClass.Dispose();
    }

    public void ShowRewardVideoAd(string adPoint, Action onSucceed)
    {
        Debug.LogFormat("ShowRewardVideoAd => adPoint:{0}", adPoint);

        // The log above runs even when the flag is off. In that case the callback is neither
        // stored nor ever invoked.
        if (!Common.commonNum.useByteDanceSdk)
        {
            return;
        }
        
        onRewardVideoAdSucceedCallback = onSucceed;
        var jniJavaClass = new AndroidJavaClass("com.mirilia.crazygod.util.JNI");
            
        jniJavaClass.CallStatic("showVideoAd", adPoint);
        jniJavaClass.Dispose();
    }
}
