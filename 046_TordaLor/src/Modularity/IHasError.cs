namespace TordaLor.Modularity;

/// <summary>
/// Something that can be in an error state, as shown by error indicators.
/// </summary>
public interface IHasError
{
}
