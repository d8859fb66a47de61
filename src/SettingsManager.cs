/// <summary>
/// The player's settings, read by every scene.
/// </summary>
public static class SettingsManager
{
    public static bool enableSounds = true;
    public static bool enableDynJoystick = false;

    public delegate void ThirdPersonModeChangeEvent(bool thirdPersonMode);
    public static event ThirdPersonModeChangeEvent OnThirdPersonModeChange;

    private static bool thirdPersonMode = false;

    /// <summary>
    /// Setting a new value raises OnThirdPersonModeChange with it.
    /// </summary>
    public static bool enableThirdPersonMode
    {
        get
        {
            return thirdPersonMode;
        }
        set
        {
            if (value == thirdPersonMode)
                return;

            thirdPersonMode = value;
            if (OnThirdPersonModeChange != null) OnThirdPersonModeChange(thirdPersonMode);
        }
    }
}
