using TordaLor.Scaffolding;

namespace TordaLor.Modularity;

/// <summary>
/// An error reported by a component, as listed by error editors.
/// </summary>
public sealed record ErrorInfo;

/// <summary>
/// Something that lists the errors it ran into.
/// </summary>
public interface IHasErrors : IDisposableReactiveObject
{
}

/// <summary>
/// Something that reports its errors through an error provider.
/// </summary>
public interface IHasErrorProvider
{
}
