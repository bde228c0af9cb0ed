/// <summary>
/// Two modes: NoneImmerse is 0, the default, and Immerse is 1.
/// </summary>
public enum WigwamMode
{
  NoneImmerse,
  Immerse,
}
