/// <summary>
/// Holds a single state, EnterBegin, which is 0 and also the default.
/// </summary>
public enum CurrentStatu
{
  EnterBegin,
}
