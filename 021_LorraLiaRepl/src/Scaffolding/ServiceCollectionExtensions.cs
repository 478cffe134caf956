using LorraLia.Repl.Nuget;
using LorraLia.Repl.Scaffolding;
using LorraLia.Repl.UI;
using LorraLia.Repl.Workspace.Legacy;
using LorraLia.Repl.Workspace.NuGet;
using Microsoft.CodeAnalysis;
using Microsoft.Extensions.DependencyInjection;
using Unity;

namespace LorraLia.Repl.Scaffolding;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers nothing at present. Callers can call it safely and it has no effect.
    /// </summary>
    public static void AddRepl(this IServiceCollection services, IUnityContainer container)
    {
    }
}
