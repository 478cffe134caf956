/*
 * Abstract base for items in the code editor, each tied to its parent editor; read-only flags
 * start as None, and only subclasses set Path and FullPath.
 */
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.CodeEditor.Tabs;

public abstract class CEItemBase : DisposableReactiveObjectWithLogger
{
    protected CEItemBase(CsharpCodeEditor parent)
    {
        Parent = parent;
    }

    public CsharpCodeEditor Parent { get; }

    public CodeEditorReadonlyState ReadOnly { get; protected set; } = CodeEditorReadonlyState.None;

    public string Name { get; set; }

    public string Path { get; protected set; }

    public string FullPath { get; protected set; }
}
