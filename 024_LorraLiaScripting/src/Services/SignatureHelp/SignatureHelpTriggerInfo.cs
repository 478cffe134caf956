namespace LorraLia.Scripting.Services.SignatureHelp;

/// <summary>
/// How signature help was asked for, and the character typed when it was typing that asked.
/// </summary>
public readonly record struct SignatureHelpTriggerInfo(SignatureHelpTriggerReason TriggerReason, char? TriggerCharacter = null);
