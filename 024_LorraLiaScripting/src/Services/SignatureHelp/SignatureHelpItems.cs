namespace LorraLia.Scripting.Services.SignatureHelp;

/// <summary>
/// The signatures a signature help provider offers for one position of a document.
/// </summary>
public sealed class SignatureHelpItems
{
}
