/*
 * Fluent builder of module names: UseModule and UseModules return the builder, so calls chain.
 */
using System.Collections.Generic;

namespace LorraLia.SDK.Runtime;

public interface ILorraLiaModuleSetBuilder
{
    IReadOnlyCollection<string> ModuleNames { get; }

    ILorraLiaModuleSetBuilder UseModule(string moduleName);

    ILorraLiaModuleSetBuilder UseModules(params string[] moduleNames);
}
