/// <summary>
/// Pairs two CodeNode references. MapSymbol returns a fixed negative value for seven listed symbols
/// and -1 otherwise; no listed symbol maps to -1, so -1 marks an unmatched input.
/// </summary>
sealed class CodePair
{
  internal CodeNode First;
  internal CodeNode Second;
  public CodePair()
  {
  }
  internal static int MapSymbol(int symbol)
  {
    switch (symbol)
    {
      case 50:
        return -17;
      case 53:
        return -29;
      case 55:
        return -24;
      case 57:
        return -22;
      case 59:
        return -121;
      case 62:
        return -123;
      case 68:
        return -19;
      default:
        return -1;
    }
  }
}
