namespace TordaLor.Native;

/// <summary>
/// A window or overlay that can be locked in place.
/// </summary>
public interface ICanBeLocked
{
    bool IsLocked { get; set; }
}
