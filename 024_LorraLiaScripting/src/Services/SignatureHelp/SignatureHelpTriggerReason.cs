namespace LorraLia.Scripting.Services.SignatureHelp;

/// <summary>
/// Tells the provider how signature help was requested, since each case can need different
/// handling.
/// </summary>
public enum SignatureHelpTriggerReason
{
    /// <summary>
    /// Invoked by user gestures such as `Ctrl+Shift+Space`.
    /// </summary>
    InvokeSignatureHelpCommand,

    /// <summary>
    /// Invoked by typing a trigger character such as '(' or ','.
    /// </summary>
    TypeCharCommand,

    /// <summary>
    /// Invoked by typing a retrigger character or navigating around the current
    /// argument list.
    /// </summary>
    RetriggerCommand
}
