/// <summary>
/// Two kinds: Main is 0, the default, and Part is 1.
/// </summary>
public enum WigwamKind
{
  Main,
  Part,
}
