using System.Diagnostics;

namespace LorraLia.Memory;

public static class MemoryManager
{
    /// <summary>
    /// A local process for the given module of process; the module is found again among the process
    /// modules by its base address and name.
    /// </summary>
    public static ILocalProcess BuildProcess(Process process, ProcessModule processModule)
    {
        return new LocalProcess(process, x => x.BaseAddress == processModule.BaseAddress && x.ModuleName == processModule.ModuleName);
    }
}
