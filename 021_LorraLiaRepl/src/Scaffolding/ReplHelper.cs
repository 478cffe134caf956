/*
 * Loads assemblies by name into a given AssemblyLoadContext, turning load failures into a false
 * result plus a debug log entry. It also supplies equality comparers for assembly names and
 * assemblies.
 */
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Scaffolding;

internal static class ReplHelper
{
    private static readonly IFluentLog Log = typeof(ReplHelper).PrepareLogger();

    public static readonly IEqualityComparer<AssemblyName> AssemblyNameComparer =
        new LambdaEqualityComparer<AssemblyName>((first, second) => ReferenceEquals(first, second) || string.Equals(first?.Name, second?.Name),
                                                 x => x.Name?.GetHashCode() ?? 0);
    
    /// <summary>
    /// Assemblies are equal only when they are the same object.
    /// </summary>
    public static readonly IEqualityComparer<Assembly> AssemblyComparer =
        new LambdaEqualityComparer<Assembly>(
                                             (x, y) => ReferenceEquals(x, y),
                                             (x) => x.GetHashCode()
                                            );

    public static bool TryToLoadAssembly(AssemblyLoadContext assemblyLoadContext, string assemblyName, out Assembly assembly)
    {
        return TryToLoadAssembly(assemblyLoadContext, new AssemblyName(assemblyName), out assembly);
    }

    /// <summary>
    /// Every exception type is caught and logged at debug level. The method then returns false with
    /// the out assembly set to null.
    /// </summary>
    public static bool TryToLoadAssembly(AssemblyLoadContext assemblyLoadContext, AssemblyName assemblyName, out Assembly assembly)
    {
        // The suffix tags every message from this attempt with the requested name.
        var assemblyLog = Log.WithSuffix($"AssemblyName {assemblyName}");
        try
        {
            assembly = assemblyLoadContext.LoadFromAssemblyName(assemblyName);
            return true;
        }
        catch (FileNotFoundException)
        {
            assemblyLog.Debug($"Failed to load assembly {assemblyName} - not found");
        }
        catch (BadImageFormatException)
        {
            assemblyLog.Debug($"Failed to load assembly {assemblyName} - incompatible image format");
        }
        catch (FileLoadException)
        {
            assemblyLog.Debug($"Failed to load assembly {assemblyName} - something is wrong with the file");
        }
        catch (Exception e)
        {
            assemblyLog.Debug($"Failed to load assembly {assemblyName}", e);
        }

        assembly = default;
        return false;
    }
}
