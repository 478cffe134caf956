/*
 * Chooses which modules to load: LoadAll shares one plan that has no name list, while Only stores
 * each name after passing it through GuardNotNull and trimming it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Services;

public sealed class LorraLiaModuleLoadPlan : ILorraLiaModuleLoadPlan
{
    private LorraLiaModuleLoadPlan()
    {
    }
    
    public static ILorraLiaModuleLoadPlan LoadAll { get; } = new LorraLiaModuleLoadPlan();

    public static ILorraLiaModuleLoadPlan Only(params string[] moduleNames)
    {
        return new LorraLiaModuleLoadPlan
        {
            ModuleNames = moduleNames.Select(x => x.GuardNotNull(nameof(moduleNames)).Trim()).ToArray()
        };
    }
    
    /// <summary>
    /// Only() with no names yields an empty, non-null list, so LoadsAllModules is false.
    /// </summary>
    public bool LoadsAllModules => ModuleNames == null;

    public IReadOnlyCollection<string> ModuleNames { get; private init; }
}
