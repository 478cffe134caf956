using TordaLor.Scaffolding;

namespace LorraLia.Scripting.Projects;

/// <summary>
/// Editor of a REPL project; each open file is a <see cref="ReplProjectEditorTab"/> whose Parent it is.
/// </summary>
public sealed class ReplProjectEditor : DisposableReactiveObjectWithLogger
{
}
