// Stand-in for the haptics asset's VibrationManager and HapticTypes (global namespace): the device is not here, so
// every call does nothing.
public enum HapticTypes { Selection, Success, Warning, Failure, LightImpact, MediumImpact, HeavyImpact }

public static class VibrationManager
{
    public static void Haptic(HapticTypes type) { }
    public static void iOSInitializeHaptics() { }
    public static void iOSReleaseHaptics() { }
    public static void TriggerLightImpact() { }
}
