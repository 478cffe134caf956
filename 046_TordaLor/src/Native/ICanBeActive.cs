namespace TordaLor.Native;

/// <summary>
/// A window or overlay that can be the active one.
/// </summary>
public interface ICanBeActive
{
    bool IsActive { get; }
}

/// <summary>
/// A window or overlay that can be shown or hidden.
/// </summary>
public interface ICanBeVisible
{
    bool IsVisible { get; }
}
