// ==================================================================================
// Suppress warnings
// ==================================================================================
#pragma warning disable RCS1037 // Remove trailing white-space
#pragma warning disable IDE0011 // Add braces
#pragma warning disable IDE0078 // Use pattern matching
#pragma warning disable IDE0044 // Make field readonly
#pragma warning disable IDE0010 // Add missing cases
#pragma warning disable RCS1213 // Remove unused member declaration.
#pragma warning disable RCS1169 // Make field read-only.
#pragma warning disable RCS1216 // Unnecessary unsafe context.

internal sealed class TreeNode
{
  /// <summary>
  /// Starts as false in each new node.
  /// </summary>
  internal bool     Marked;
  /// <summary>
  /// Unsigned sixteen-bit value, so from 0 to 65535, and 0 in a new node.
  /// </summary>
  internal ushort   Symbol;
  /// <summary>
  /// Left and Right are links to other nodes and start null, so a new node has no children until
  /// one is assigned.
  /// </summary>
  internal TreeNode Left;
  internal TreeNode Right;
}
