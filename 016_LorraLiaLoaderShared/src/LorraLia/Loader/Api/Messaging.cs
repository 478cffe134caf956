/*
 * Declares status, notice and message-list classes that hold only constant field numbers and no
 * instance data or methods, so other code can read each field's number directly.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

namespace LorraLia.Loader.Api {

  #region Messages
  /// <summary>
  /// The "nq" specifier makes the debugger show the ToString() result without surrounding quotes.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class StatusMessage
      {
    #region Properties
    public const int MessageFieldNumber = 1;

    #endregion

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class NoticeMessage
      {
    #region Properties
    public const int MessageFieldNumber = 1;

    #endregion

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class MessageList
      {
    #region Properties
    public const int MessagesFieldNumber = 1;
    /// <summary>
    /// Numbers need only be distinct within one class, so this list uses 1 and 2, while the status
    /// and notice classes each reuse 1.
    /// </summary>
    public const int MemberCountFieldNumber = 2;

    #endregion

  }

  #endregion

}

#endregion Designer generated code
