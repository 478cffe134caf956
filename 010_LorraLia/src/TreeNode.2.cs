/// <summary>
/// Binary tree node holding a flag, a depth and two child links.
/// </summary>
internal sealed class TreeNode
{
  internal bool Flag;
  internal ushort Depth;
  internal TreeNode Left;
  internal TreeNode Right;
}
