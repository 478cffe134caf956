namespace TordaLor.Blazor.Controls;

/// <summary>
/// Raised by a tree view for a click, double click or context menu on a node; carries the node's view model.
/// </summary>
public sealed record TreeViewEventArgs<T>(T Node);
