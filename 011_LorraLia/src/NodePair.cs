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

internal sealed class NodePair
{
  /// <summary>
  /// Plain field with no checks, so callers set and read it directly; a new NodePair starts with
  /// this field null.
  /// </summary>
  internal TreeNode First;
  /// <summary>
  /// The same holds for this field, and nothing here requires the two nodes to differ.
  /// </summary>
  internal TreeNode Second;
}
