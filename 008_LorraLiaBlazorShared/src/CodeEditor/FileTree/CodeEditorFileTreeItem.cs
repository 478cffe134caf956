/*
 * Declares the component for one file-tree entry, built on the reactive base with CEItemBase as
 * its type argument and adding no members.
 */
using LorraLia.Blazor.Shared.CodeEditor.Tabs;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;

namespace LorraLia.Blazor.Shared.CodeEditor.FileTree;

public class CodeEditorFileTreeItem : BlazorReactiveComponent<CEItemBase>
{
}
