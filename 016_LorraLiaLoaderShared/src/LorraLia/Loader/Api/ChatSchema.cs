/*
 * Declares numeric field tags for three chat types; each class keeps its own numbering, and the
 * DebuggerDisplay attributes make the debugger show every instance through its ToString.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

namespace LorraLia.Loader.Api {

  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class ChatMessage
  {
    /// <summary>
    /// Tags within one class must stay distinct; ChatMessage uses 1 through 6.
    /// </summary>
    public const int IdFieldNumber = 1;
    public const int UsernameFieldNumber = 2;
    public const int ContentFieldNumber = 3;
    public const int TimestampFieldNumber = 4;
    public const int EditedTimestampFieldNumber = 5;
    public const int IsReadFieldNumber = 6;
  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class SendMessageRequest
  {
    /// <summary>
    /// Numbering restarts per class, so ChannelId is 1 both here and in GetChannelRequest.
    /// </summary>
    public const int ChannelIdFieldNumber = 1;
    public const int MessageFieldNumber = 2;
  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class GetChannelRequest
  {
    public const int ChannelIdFieldNumber = 1;
  }

  #endregion

}

#endregion Designer generated code
