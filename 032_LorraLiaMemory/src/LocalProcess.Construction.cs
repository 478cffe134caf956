using System;
using System.Diagnostics;
using System.Linq;
using LorraLia.Memory.Windows;

namespace LorraLia.Memory
{
    public partial class LocalProcess
    {
        /// <summary>
        /// Selects the first module of process that moduleSelector accepts; the process handle is opened
        /// on first use and closed when this is disposed.
        /// </summary>
        internal LocalProcess(Process process, Predicate<ProcessModule> moduleSelector)
        {
            Process = process;
            ProcessModule = process.Modules.Cast<ProcessModule>().FirstOrDefault(x => moduleSelector(x));
            ProcessHandleCache = new LazyRef<IntPtr>(() => Win32ProcessApi.OpenProcess(process.Id), Win32ProcessApi.CloseHandle);
            Anchors.Add(ProcessHandleCache);
        }
    }
}
