using LorraLia.Repl;
using Microsoft.CodeAnalysis;

namespace LorraLia.Blazor.Shared.CodeEditor.Tabs;

/// <summary>
/// Code editor item based on Roslyn, with no members of its own.
/// </summary>
public class RoslynCEItem : CEItemBase
{
}
