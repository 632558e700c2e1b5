/*
 * Test window from the shezhi package with seven buttons, v_1 through v_7. Each button fires a
 * different haptic pattern through VibrationManager when clicked, so the patterns can be compared
 * on a device.
 */
using FairyGUI;
using Scripts.Utils;

internal class TestPanel : BaseAnimationWindow
{
    public TestPanel()
        : base("shezhi", "test", true)
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        
        // The buttons run in order from selection and success, through warning and failure, to
        // light, medium and heavy impacts.
        contentPane.GetChild("v_1").onClick.Add(() =>
        {
            VibrationManager.Haptic(HapticTypes.Selection);
        });
        
        contentPane.GetChild("v_2").onClick.Add(() =>
        {
            VibrationManager.Haptic(HapticTypes.Success);
        });
        
        contentPane.GetChild("v_3").onClick.Add(() =>
        {
            VibrationManager.Haptic(HapticTypes.Warning);
        });
        
        contentPane.GetChild("v_4").onClick.Add(() =>
        {
            VibrationManager.Haptic(HapticTypes.Failure);
        });
        
        contentPane.GetChild("v_5").onClick.Add(() =>
        {
            VibrationManager.Haptic(HapticTypes.LightImpact);
        });
        
        contentPane.GetChild("v_6").onClick.Add(() =>
        {
            VibrationManager.Haptic(HapticTypes.MediumImpact);
        });
        
        contentPane.GetChild("v_7").onClick.Add(() =>
        {
            VibrationManager.Haptic(HapticTypes.HeavyImpact);
        });
    }
}
