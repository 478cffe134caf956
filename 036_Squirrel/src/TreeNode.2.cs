/// <summary>
/// Binary tree node with a flag, a ushort value and two children.
/// </summary>
internal sealed class TreeNode
{
  internal bool Flag;
  internal ushort Value;
  internal TreeNode Left;
  internal TreeNode Right;
}
