namespace TordaLor.Scaffolding;

/// <summary>
/// Something that can be closed, e.g. an editor or an aura window (ICloseable&lt;T&gt; closes with a
/// result).
/// </summary>
public interface ICloseable
{
}
