/*
 * Locates a registered module's assembly: CanResolve filters registrations, and TryResolveAsync
 * returns a result or null.
 */
namespace LorraLia.Shared.Services;

public interface IAppModuleResolver
{
    string ResolverId { get; }
    int Priority { get; }
    bool CanResolve(IAppModuleRegistration registration);
    Task<AppModuleResolveResult?> TryResolveAsync(IAppModuleRegistration registration, CancellationToken cancellationToken = default);
}
