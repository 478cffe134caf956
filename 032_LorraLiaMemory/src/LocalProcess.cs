/*
 * Wraps a local OS process plus one chosen module of it, exposing identity, window, handle and
 * module address data. The static factories resolve a process by object, id or name, turn an
 * optional module name into a case-insensitive module predicate, and pass that predicate to the
 * constructor. The overload taking a ProcessModule instead goes through
 * MemoryManager.BuildProcess. Module-derived members such as BaseAddress and MemorySize read
 * ProcessModule directly, so callers should check IsValid first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using LorraLia.Memory.Windows;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.Memory
{
    public partial class LocalProcess : DisposableReactiveObject, ILocalProcess
    {
        public IFluentLog Log { get; } = typeof(LocalProcess).PrepareLogger();

        /// <summary>
        /// False when no module was selected; BaseAddress and MemorySize would then dereference
        /// null.
        /// </summary>
        public bool IsValid => ProcessModule != null;

        public string ProcessName => Process.ProcessName;

        public int ProcessId => Process.Id;

        public IntPtr MainWindowHandle => Process.MainWindowHandle;

        /// <summary>
        /// Resolved through ProcessHandleCache on each read instead of being stored in a field.
        /// </summary>
        public IntPtr OpenProcessHandle => ProcessHandleCache.Value.Resource;

        private IRef<IntPtr> ProcessHandleCache { get; }

        public long BaseAddress => ProcessModule.BaseAddress.ToInt64();

        public Process Process { get; }

        public ProcessModule ProcessModule { get; }

        public long MemorySize => ProcessModule.ModuleMemorySize;

        public IMemory Memory { get; } = null;

        public static IReadOnlyList<ProcessInformation> GetProcesses(params string[] args)
        {
            var targetProcess = new Win32ProcessApi();
            // Only processes with a non-empty main window title are returned, so windowless
            // background processes are excluded.
            var processModuleInformation = targetProcess.GetProcesses(x => !string.IsNullOrEmpty(x.MainWindowTitle));
            return processModuleInformation;
        }

        public IReadOnlyList<ProcessModuleInformation> GetProcessModules()
        {
            var targetProcess = new Win32ProcessApi();
            var processModuleInformation = targetProcess.GetProcessModules(Process);
            return processModuleInformation;
        }

        public static ILocalProcess ByProcess(Process process, ProcessModule processModule)
        {
            return MemoryManager.BuildProcess(process, processModule);
        }
        
        public static ILocalProcess ByProcess(Process process, string moduleName = null)
        {
            // A null or empty name selects every module; otherwise names are compared ordinally
            // ignoring case, so "game.exe" matches "GAME.EXE".
            var moduleSelector = string.IsNullOrEmpty(moduleName)
                ? (Predicate<ProcessModule>)(_ => true)
                : x => string.Equals(x.ModuleName, moduleName, StringComparison.OrdinalIgnoreCase);
            return ByProcess(process, moduleSelector);
        }

        public static ILocalProcess ByProcess(Process process, Predicate<ProcessModule> moduleSelector)
        {
            return new LocalProcess(process, moduleSelector);
        }

        public static ILocalProcess ByProcessId(int processId, Predicate<ProcessModule> moduleSelector)
        {
            // Enumerates all running processes; ids are unique, so SingleOrDefault yields at most
            // one.
            var process = Process.GetProcesses().SingleOrDefault(x => x.Id == processId);
            if (process == null)
            {
                // Raised when no running process has that id, rather than returning null.
                throw new ArgumentException($"Could not find process with id={processId} ({processId})");
            }

            return ByProcess(process, moduleSelector);
        }
        
        public static ILocalProcess ByProcessId(int processId, string moduleName = null)
        {
            var moduleSelector = string.IsNullOrEmpty(moduleName)
                ? (Predicate<ProcessModule>)(_ => true)
                : x => string.Equals(x.ModuleName, moduleName, StringComparison.OrdinalIgnoreCase);
            return ByProcessId(processId, moduleSelector);
        }
        
        public static ILocalProcess ByProcessName(string processName, string moduleName = null)
        {
            var moduleSelector = string.IsNullOrEmpty(moduleName)
                ? (Predicate<ProcessModule>)(_ => true)
                : x => string.Equals(x.ModuleName, moduleName, StringComparison.OrdinalIgnoreCase);
            return ByProcessName(processName, moduleSelector);
        }

        public static ILocalProcess ByProcessName(string processName, Predicate<ProcessModule> moduleSelector)
        {
            // SingleOrDefault throws InvalidOperationException when several processes share the
            // name, so this path only suits uniquely named processes.
            var process = Process.GetProcessesByName(processName).SingleOrDefault();
            if (process == null)
            {
                // Raised when no process with that name exists.
                throw new ArgumentException($"Could not find process with name={processName}");
            }
            return ByProcess(process, moduleSelector);
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            // Handles and the base address are shown as hex with at least eight digits, e.g.
            // 0x1A2B becomes "00001A2B"; BaseAddress is emitted as null when IsValid is false to
            // avoid touching a missing module.
            builder
                .AppendProperty(nameof(IsValid), IsValid)
                .AppendProperty(nameof(ProcessName), ProcessName)
                .AppendProperty(nameof(ProcessId), ProcessId)
                .AppendProperty(nameof(MainWindowHandle), MainWindowHandle.ToString("X8"))
                .AppendProperty(nameof(OpenProcessHandle), OpenProcessHandle.ToString("X8"))
                .AppendProperty(nameof(BaseAddress), IsValid ? BaseAddress.ToString("X8") : null);
        }
    }
}
