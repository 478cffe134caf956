namespace TordaLor.Modularity;

/// <summary>
/// The side of an error provider that a component reports its errors to.
/// </summary>
public interface ICanSetErrors
{
}
