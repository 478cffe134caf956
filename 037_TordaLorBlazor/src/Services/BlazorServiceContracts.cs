namespace TordaLor.Blazor.Services;

/// <summary>
/// Finds the Blazor view registered for a data context; components inject it.
/// </summary>
public interface IBlazorViewRepository
{
}
