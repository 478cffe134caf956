using System.Collections.Generic;

namespace LorraLia.Memory;

/// <summary>
/// A process whose modules can be read through memory built on Context.
/// </summary>
public interface IProcess
{
    string ProcessName { get; }

    IMemoryContext Context { get; }

    IEnumerable<ProcessModuleInformation> Modules { get; }
}
