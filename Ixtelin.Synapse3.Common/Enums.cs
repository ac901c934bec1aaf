namespace Ixtelin.Synapse3.Common
{
    /// <summary>
    /// The basic effects; ToString().ToLower() gives the firmware name.
    /// </summary>
    public enum EffectType
    {
        Spectrum,
        Breathing,
        Static,
        Ripple,
        None,
        Reactive,
        Starlight,
        Wave
    }

    public enum WaveDirection
    {
        None,
        LeftRight,
        UpDown,
        Circular
    }

    /// <summary>
    /// Values of DeviceInfo.Type.
    /// </summary>
    public enum ProductType
    {
        ProductMouse = 1,
        ProductMousepad = 2,
        HeadsetStand = 3,
        ChromaPadLite = 4
    }
}
