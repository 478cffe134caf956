namespace LorraLia.Scripting.Services.QuickInfo;

/// <summary>
/// The hover tip a quick info provider gives for one position of a document.
/// </summary>
public sealed class RoslynQuickInfoItem
{
}
