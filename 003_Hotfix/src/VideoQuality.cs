/// <summary>
/// Two quality levels: Low is 0 and Middle is 1.
/// </summary>
public enum VideoQuality
{
  Low,
  Middle,
}
