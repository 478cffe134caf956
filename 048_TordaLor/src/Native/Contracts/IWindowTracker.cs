namespace TordaLor.Native;

/// <summary>
/// A window tracker as the overlay parts receive it; they only hand it on, so it declares no members.
/// </summary>
public interface IWindowTracker
{
}
