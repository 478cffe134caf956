using TordaLor.Scaffolding;

namespace TordaLor.Blazor.Services;

/// <summary>
/// Shows context menus for Blazor components.
/// </summary>
public interface IBlazorContextMenuService
{
}

/// <summary>
/// One entry of a context menu: its text and the command it runs.
/// </summary>
public sealed record BlazorContextMenuItem(string Title, ICommandWrapper Command);
