#pragma warning disable 1591, 0612, 3021
#region Designer generated code

namespace LorraLia.Loader.Api {

  #region Messages
  /// <summary>
  /// Chat message as carried on the wire. The field numbers below, not the names, identify each
  /// field in encoded data, so changing a number breaks reading data written with the old one.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ChatMessage
  {
    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 1;

    /// <summary>Field number for the "username" field.</summary>
    public const int UsernameFieldNumber = 2;

    /// <summary>Field number for the "content" field.</summary>
    public const int ContentFieldNumber = 3;

    /// <summary>Field number for the "timestamp" field.</summary>
    public const int TimestampFieldNumber = 4;

    /// <summary>Field number for the "edited_timestamp" field.</summary>
    public const int EditedTimestampFieldNumber = 5;

    /// <summary>Field number for the "is_read" field.</summary>
    public const int IsReadFieldNumber = 6;

  }

  /// <summary>
  /// A chat message posted to a channel. Field 1 holds the channel id and field 2 holds the
  /// message.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class ChannelMessage
  {
    /// <summary>Field number for the "channel_id" field.</summary>
    public const int ChannelIdFieldNumber = 1;

    /// <summary>Field number for the "message" field.</summary>
    public const int MessageFieldNumber = 2;

  }

  /// <summary>
  /// Request naming a channel by its id alone, under field number 1.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class ChannelRequest
  {
    /// <summary>Field number for the "channel_id" field.</summary>
    public const int ChannelIdFieldNumber = 1;

  }

  #endregion

}

#endregion Designer generated code
