namespace TordaLor.Common;

/// <summary>
/// Something that finishes loading after it is created.
/// </summary>
public interface IHasLoaded
{
}
