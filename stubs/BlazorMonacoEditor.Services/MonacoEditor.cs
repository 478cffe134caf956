// Stand-in for BlazorMonacoEditor's MonacoEditor component (library not in the tree): a component
// that carries the unique id by which the editor instance is addressed; it renders nothing.
using System;
using Microsoft.AspNetCore.Components;

namespace BlazorMonacoEditor;

public class MonacoEditor : ComponentBase
{
    /// <summary>
    /// Unique per editor instance; language services register documents under it.
    /// </summary>
    public string UUID { get; } = Guid.NewGuid().ToString();
}
