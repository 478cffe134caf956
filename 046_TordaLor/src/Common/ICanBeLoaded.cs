namespace TordaLor.Common;

/// <summary>
/// Something whose loading can be asked for, beside <see cref="IHasLoaded"/> which reports it.
/// </summary>
public interface ICanBeLoaded
{
}
