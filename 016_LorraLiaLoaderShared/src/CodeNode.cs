/// <summary>
/// Binary tree node with a leaf flag, a 16-bit symbol and left and right children. MapCode returns
/// a fixed negative value for nine listed codes and -1 for any other code.
/// </summary>
sealed class CodeNode
{
  internal bool IsLeaf;
  internal ushort Symbol;
  internal CodeNode Left;
  internal CodeNode Right;
  public CodeNode()
  {
  }
  internal static int MapCode(int code)
  {
    switch (code)
    {
      case 9:
        return -15;
      case 13:
        return -20;
      case 16:
        return -6;
      case 18:
        return -18;
      case 21:
        return -13;
      case 23:
        return -31;
      case 24:
        return -4;
      case 28:
        return -3;
      case 33:
        return -2;
      default:
        return -1;
    }
  }
}
