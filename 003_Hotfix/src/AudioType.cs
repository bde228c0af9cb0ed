/// <summary>
/// Lists two audio kinds: Headset is 0 and Amplifier is 1.
/// </summary>
public enum AudioType
{
  Headset,
  Amplifier,
}
