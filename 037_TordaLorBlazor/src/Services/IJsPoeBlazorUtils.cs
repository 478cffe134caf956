namespace TordaLor.Blazor.Services;

/// <summary>
/// Browser-side helpers that components inject.
/// </summary>
public interface IJsPoeBlazorUtils
{
}
