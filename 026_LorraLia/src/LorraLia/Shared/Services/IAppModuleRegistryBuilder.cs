/*
 * Collects module registrations and the resolvers that can locate their assemblies.
 */
namespace LorraLia.Shared.Services;

public interface IAppModuleRegistryBuilder
{
    void Register(IAppModuleRegistration registration);
    void RegisterResolver(IAppModuleResolver resolver);
}
