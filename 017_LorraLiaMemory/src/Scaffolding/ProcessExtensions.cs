/*
 * Extensions on IProcess for configuring its memory context, locating loaded modules by name and
 * opening an accessor over a module's range, plus a reader that walks a module's PE export table.
 * The context helpers behave differently on unsupported contexts: the custom-mapper getters throw,
 * while UseMemoryMapper and UseMemoryPool silently do nothing.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using TordaLor;
using TordaLor.Scaffolding;

namespace LorraLia.Memory.Scaffolding;

public static class ProcessExtensions
{
    /// <summary>
    /// Returns the context object itself as the mapper, so offsets set on it affect accessors that
    /// share that context.
    /// </summary>
    public static ICustomMemoryMapper UseCustomMemoryMapper(this IProcess process)
    {
        if (process.Context is not ICustomMemoryMapper mapper)
        {
            throw new ArgumentException($"Context does not support ICustomMemoryMapper: {process.Context}");
        }

        return mapper;
    }
    
    /// <summary>
    /// Performs the same check and returns the same object as UseCustomMemoryMapper.
    /// </summary>
    public static ICustomMemoryMapper UseCustomMemoryMapper32(this IProcess process)
    {
        if (process.Context is not ICustomMemoryMapper mapper)
        {
            throw new ArgumentException($"Context does not support custom mappers: {process.Context}");
        }

        return mapper;
    }

    /// <summary>
    /// Does nothing when the context is not configurable.
    /// </summary>
    public static void UseMemoryMapper(this IProcess process, IMemoryMapper mapper)
    {
        if (process.Context is IConfigurableMemoryContext mapperContext)
        {
            mapperContext.UseMemoryMapper(mapper);
        }
    }
    
    public static void UseMemoryPool(this IProcess process, ArrayPool<byte> memoryPool)
    {
        if (process.Context is IConfigurableMemoryContext mapperContext)
        {
            mapperContext.UseMemoryPool(memoryPool);
        }
    }
    
    /// <summary>
    /// Matches the module name exactly, ignoring case, and the first match wins when names repeat.
    /// modules always receives the full snapshot, even when no module matches.
    /// </summary>
    public static bool TryFindProcessModule(this IProcess process, string moduleName, out IReadOnlyList<ProcessModuleInformation> modules, out ProcessModuleInformation pmi)
    {
        modules = process.Modules.ToArray();
        var result = modules.Where(x => string.Equals(moduleName, x.ModuleName, StringComparison.OrdinalIgnoreCase)).ToArray();
        pmi = result.FirstOrDefault();
        return result.Length > 0;
    }

    public static bool TryFindProcessModule(this IProcess process, string moduleName, out ProcessModuleInformation pmi)
    {
        return process.TryFindProcessModule(moduleName, out _, out pmi);
    }
    
    /// <summary>
    /// Throws ArgumentOutOfRangeException when no module matches.
    /// </summary>
    public static ProcessModuleInformation GetProcessModule(this IProcess process, string moduleName)
    {
        if (!process.TryFindProcessModule(moduleName, out var pmi))
        {
            throw new ArgumentOutOfRangeException($"No module with name: {moduleName} in process {process.ProcessName}");
        }

        return pmi;
    }

    /// <summary>
    /// The accessor covers BaseAddress to BaseAddress plus Size and shares the process context, so
    /// mapper and pool settings carry over.
    /// </summary>
    public static IMemory MemoryOfModule(this IProcess process, ProcessModuleInformation pmi)
    {
        return MemoryAccessor.FromProcessMemory(process.Context, pmi.BaseAddress, pmi.Size);
    }
    
    public static IMemory MemoryOfModule(this IProcess process, string moduleName)
    {
        var pmi = process.GetProcessModule(moduleName);
        return process.MemoryOfModule(pmi);
    }
    
    /// <summary>
    /// Follows the PE layout: reads the int at Win32.NtHeadersOffsetField as the address of the
    /// 32-bit NT headers, takes data directory entry 0 as the export directory, and reads its name,
    /// ordinal and function tables. Each name's ordinal indexes the function table; for example, if
    /// name 2 has ordinal 5, its RVA is addressRvas[5]. An empty directory or one with no names
    /// gives an empty list. Table addresses are the RVAs from the image, passed unchanged to Read.
    /// </summary>
    public static IReadOnlyList<ModuleExportEntry> ReadExports(this IMemory memory)
    {
        var result = new List<ModuleExportEntry>();

        nint exportSectionStart = 0;
        var ntHeader32 = memory.Read<Win32.ImageNtHeaders32>(memory.Read<int>(Win32.NtHeadersOffsetField));

        var entryExport = ntHeader32.OptionalHeader.DataDirectory[0];

        if (entryExport.Size <= 0)
        {
            return result;
        }
        exportSectionStart = entryExport.VirtualAddress;
        var exportData = memory.Read<Win32.ImageExportDirectory>(exportSectionStart);
        
        var nameRvas = new uint[exportData.NumberOfNames];
        if (exportData.NumberOfNames <= 0)
        {
            return result;
        }

        memory.TryRead<uint>(exportData.AddressOfNames, nameRvas);

        var ordinalRvas = new short[exportData.NumberOfNames];
        memory.TryRead<short>(exportData.AddressOfNameOrdinals, ordinalRvas);
        
        var addressRvas = new uint[exportData.NumberOfFunctions];
        memory.TryRead<uint>(exportData.AddressOfFunctions, addressRvas);

        for (int i = 0; i < exportData.NumberOfNames; ++i)
        {
            var nameRva = nameRvas[i];

            var ordinalRva = ordinalRvas[i];

            // The name is read with ReadString's default length of 256 bytes.
            var funcName = memory.ReadString(nameRva);

            var funcAddressPtr = addressRvas[ordinalRva];

            // RVA holds the function's RVA taken from the table.
            result.Add(new ModuleExportEntry {ExportName = funcName, RVA = funcAddressPtr});
        }
        
        return result;
    }
}
