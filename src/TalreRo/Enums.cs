namespace TalreRo
{
    /// <summary>
    /// Gauge needle shapes; saved by name under "needleType" and by number in DashColorSettings.
    /// </summary>
    public enum NeedleType
    {
        Default,
        Minimal,
        Big,
    }

    /// <summary>
    /// Shift light looks, in the order of the dialog's spinner ("Green yellow red", "Blue indicator");
    /// GUIItemShiftlightrow draws the green-yellow-red look for Gradient.
    /// </summary>
    public enum ShiftLightType
    {
        GreenYellowRed,
        BlueIndicator,
        Stretch,
        Gradient,
    }

    /// <summary>
    /// Order in which the shift lights come on; the dialog maps its spinner position to this order.
    /// </summary>
    public enum ShiftLightDirection
    {
        LeftToRight,
        RightToLeft,
        OutToMiddle,
    }

    /// <summary>
    /// The "rotation_config" setting, one value per entry of the settings spinner: Auto, Landscape,
    /// Portrait, Reverse Landscape, Reverse Portrait. The portrait layouts are used for
    /// LockPortrait and AnySpecificOrientation (reverse portrait).
    /// </summary>
    public enum RotationConfig
    {
        KeepOrientation,
        LockLandscape,
        LockPortrait,
        LockReverseLandscape,
        AnySpecificOrientation,
    }
}
