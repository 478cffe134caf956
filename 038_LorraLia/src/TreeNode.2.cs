/*
 * Binary tree node with Left and Right children, a marked flag and a ushort Code.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

internal sealed class TreeNode {
  internal bool IsMarked;

  internal ushort Code;

  internal TreeNode Left;

  internal TreeNode Right;
}
