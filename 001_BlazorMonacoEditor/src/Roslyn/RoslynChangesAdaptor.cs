/*
 * Declares a sealed class with no members, state or behavior.
 */
namespace BlazorMonacoEditor.Roslyn;

public sealed class RoslynChangesAdaptor
{
}
