namespace TordaLor.Blazor.Controls;

/// <summary>
/// How many items of a tree view can be selected at once.
/// </summary>
public enum TreeViewSelectionMode
{
    Single,
    Multiple
}
