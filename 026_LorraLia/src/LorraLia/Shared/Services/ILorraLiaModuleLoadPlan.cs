/*
 * Load plan made of an all-modules flag and a read-only collection of module names.
 */
using System.Collections.Generic;

namespace LorraLia.Shared.Services;

public interface ILorraLiaModuleLoadPlan
{
    bool LoadsAllModules { get; }
    IReadOnlyCollection<string> ModuleNames { get; }
}
