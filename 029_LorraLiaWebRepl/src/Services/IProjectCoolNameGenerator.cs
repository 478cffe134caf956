/*
 * Supplies successive generated names through Next, using a lazily created shared instance behind
 * the static Instance property.
 */
using System;

namespace LorraLia.Web.Repl.Services;

public interface IProjectCoolNameGenerator
{
    private static readonly Lazy<ProjectCoolNameGenerator> InstanceSupplier = new(() => new ProjectCoolNameGenerator());
        
    public static IProjectCoolNameGenerator Instance => InstanceSupplier.Value;

    string Next();
}
