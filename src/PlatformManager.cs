/*
 * Lazily created singleton that answers platform questions and gates vibration on a stored
 * preference. All platform checks except IsiOSPlatform return fixed values.
 */
using UnityEngine;
using Scripts.Utils;

public class PlatformManager
{
    private static PlatformManager _instance;

    public static PlatformManager Instance
    {
        get
        {
            return _instance ?? (_instance = new PlatformManager());
        }
    }
   
    public PlatformManager()
    {
        // The constructor does nothing outside debug builds.
        if (!Scripts.Utils.Debug.IsDebugVersion)
        {
            return;
        }

        UnityEngine.Debug.Log("PlatformManager => isDebugVersion:" + Scripts.Utils.Debug.IsDebugVersion);
    }

    public bool IsMute()
    {
        // Only a stored value of 1 means muted, so a missing key reads as 0 and sound is on.
        return PlayerPrefs.GetInt("is_mute") == 1;
    }

    public bool IsVibrate()
    {
        // The flag is inverted: 0, which is also what a missing key reads as, means vibration is
        // enabled.
        return PlayerPrefs.GetInt("is_vibrate") == 0;
    }
    
	public bool IsiOSPlatform()
	{
		return Application.platform == RuntimePlatform.IPhonePlayer;
	}
	
	public bool Android()
    {
        return true;
    }

    public bool iOS()
    {        
        return false;
    }
    
    public static bool HapticsSupported()
    {
        return false;
    }
    
    public bool IsMobile()
    {
        return true;
    }

    public bool IsCommonScreen()
    {
        bool isCommon = true;
        // With Android() true and iOS() false, this always returns false.
        if (!iOS() && Android())
        {
            isCommon = false;
        }

        return isCommon;
    }

    public void Verbrate(bool isLong = false)
    {
        if (!IsVibrate())
        {
            return;
        }
        
        Handheld.Vibrate();
    }

    public void VerbrateLight()
    {
        if (!IsVibrate())
        {
            return;
        }

        VibrationManager.TriggerLightImpact();
    }
}
