namespace Hotfix.Standard.UI.Settings
{
    /// <summary>
    /// The VR headset's platform id (see Hotfix.Standard.PlatformPath).
    /// </summary>
    public static class MixedReality
    {
        public const int VRHEADSET_PLATFORM = 1;
    }
}
