/*
 * Binary tree node holding a flag, a 16-bit symbol and two child links.
 */
#nullable disable

internal sealed class TreeNode
{
  internal bool Flag;
  internal ushort Symbol;
  internal TreeNode Left;
  internal TreeNode Right;
}
