/*
 * Settings window with vibrate and mute toggles. Each toggle stores 1 or 0 in PlayerPrefs and
 * drives a matching controller. Mute also turns FairyGUI sound off or on and mutes the main
 * camera's AudioSource. OnInit restores both toggles from the saved values, and the version label
 * shows only in debug builds.
 */
using FairyGUI;
using Scripts.Utils;
using UnityEngine;

public class SettingPanel : BaseAnimationWindow
{
    private const string VIBRATE_KEY = "is_vibrate";
    private const string MUTE_KEY = "is_mute";
    
    private Controller _vibrateController;
    private Controller _muteController;
    
    public SettingPanel()
        : base("shezhi", "main", true)
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        _vibrateController = contentPane.GetController("vibrate");
        _muteController = contentPane.GetController("mute");
        
        contentPane.GetChild("version").visible = Scripts.Utils.Debug.IsDebugVersion;
        
        GButton buttonVibrate = contentPane.GetChild("button_vibrate").asButton;
        buttonVibrate.onClick.Add(() =>
        {
            // The controller index mirrors the button state (1 when selected) and is the value
            // saved.
            _vibrateController.selectedIndex = buttonVibrate.selected ? 1 : 0;
            PlayerPrefs.SetInt(VIBRATE_KEY, _vibrateController.selectedIndex);
        });

        GButton buttonMute = contentPane.GetChild("button_mute").asButton;
        buttonMute.onClick.Add(() =>
        {
            _muteController.selectedIndex = buttonMute.selected ? 1 : 0;
            PlayerPrefs.SetInt(MUTE_KEY, _muteController.selectedIndex);
            if (_muteController.selectedIndex == 1)
            {
                GRoot.inst.DisableSound();
            }
            else
            {
                GRoot.inst.EnableSound();    
            }
            
            // Requires the main camera to carry an AudioSource component.
            Camera.main.GetComponent<AudioSource>().mute = buttonMute.selected;
        });

        // A missing key reads as 0. The button starts selected only when the saved value, cast to
        // SwitcherState, equals OPEN.
        SwitcherState vibrateState = (SwitcherState)PlayerPrefs.GetInt(VIBRATE_KEY);
        buttonVibrate.selected = vibrateState == SwitcherState.OPEN;
        _vibrateController.selectedIndex = buttonVibrate.selected ? 1 : 0;

        SwitcherState muteState = (SwitcherState) PlayerPrefs.GetInt(MUTE_KEY);
        buttonMute.selected = muteState == SwitcherState.OPEN;
        _muteController.selectedIndex = buttonMute.selected ? 1 : 0;
    }
}
