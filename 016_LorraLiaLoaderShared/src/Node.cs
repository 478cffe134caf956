/*
 * Holds a mark flag, a rank, and left and right Node links.
 */
#nullable disable
internal sealed class Node
{
  internal bool IsMarked;
  internal ushort Rank;
  internal Node Left;
  internal Node Right;
}
