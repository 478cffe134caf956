/*
 * Defines a single numeric field identifier, 1, for a batch's message ID.
 */
namespace LorraLia.Loader.Api {
  [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
  public sealed class MessageIdBatch {
    public const int MessageIdFieldNumber = 1;
  }
}
