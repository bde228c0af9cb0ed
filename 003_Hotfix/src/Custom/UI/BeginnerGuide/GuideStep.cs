namespace Hotfix.Custom.UI.BeginnerGuide
{
    /// <summary>
    /// Steps of the VR guide (GuideManager.currStep). The Xiaodu guide hands over to the bracelet
    /// step, which starts the VR guide.
    /// </summary>
    public static class GuideStep
    {
        public const int XIAODU = 1;
    }
}
