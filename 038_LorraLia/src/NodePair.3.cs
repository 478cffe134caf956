/*
 * Holds two TreeNode references, Left and Right, as one object.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

internal sealed class NodePair {
  internal TreeNode Left;

  internal TreeNode Right;
}
