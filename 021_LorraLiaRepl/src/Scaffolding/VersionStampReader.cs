/*
 * Reads internal members of Roslyn's VersionStamp through reflection: the private _utcLastModified
 * field and the static GetGlobalVersion method. Both are looked up once in the constructor, which
 * throws InvalidOperationException if either is absent, and a single lazily created instance is
 * shared.
 */
using System.Reflection;
using Microsoft.CodeAnalysis;

namespace LorraLia.Repl.Scaffolding;

internal sealed class VersionStampReader
{
    private readonly FieldInfo utcLastModifiedField;
    private readonly MethodInfo getGlobalVersionMethod;
    
    /// <summary>
    /// Lazy&lt;T&gt;() builds the instance through the parameterless constructor on first access to
    /// Instance, and it is thread-safe by default.
    /// </summary>
    private static readonly Lazy<VersionStampReader> InstanceSupplier = new();
    
    public static VersionStampReader Instance => InstanceSupplier.Value;

    public VersionStampReader()
    {
        var versionStampType = typeof(VersionStamp);

        this.utcLastModifiedField = versionStampType.GetField("_utcLastModified", BindingFlags.Instance | BindingFlags.NonPublic);
        if (this.utcLastModifiedField == null)
        {
            throw new InvalidOperationException("Unable to find _utcLastModified on VersionStamp.");
        }

        this.getGlobalVersionMethod = versionStampType.GetMethod("GetGlobalVersion", BindingFlags.Static | BindingFlags.NonPublic);
        if (this.getGlobalVersionMethod == null)
        {
            throw new InvalidOperationException("Unable to find GetGlobalVersion on VersionStamp.");
        }
    }

    public DateTime GetUtcLastModified(VersionStamp versionStamp)
    {
        // The VersionStamp struct is boxed for GetValue, and the result is cast back to DateTime.
        return (DateTime) this.utcLastModifiedField.GetValue(versionStamp);
    }

    public int GetGlobalVersion(VersionStamp versionStamp)
    {
        // The method is static, so the target is null and the stamp is the only argument.
        return (int) this.getGlobalVersionMethod.Invoke(null, [versionStamp]);
    }
}
