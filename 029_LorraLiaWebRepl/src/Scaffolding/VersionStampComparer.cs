/*
 * Orders Roslyn VersionStamp values by the struct's private last-modified time, falling back to
 * its private global version on a tie. Both members are found through reflection once, in the
 * constructor.
 */
using System.Collections;
using System.Reflection;
using Microsoft.CodeAnalysis;
using TordaLor.Scaffolding;

namespace LorraLia.Web.Repl.Scaffolding;

public sealed class VersionStampComparer : LazyReactiveObject<VersionStampComparer>, IComparer<VersionStamp>
{
    private readonly FieldInfo _utcLastModifiedField;
    private readonly MethodInfo _getGlobalVersionMethod;

    public VersionStampComparer()
    {
        var versionStampType = typeof(VersionStamp);
        // The null-forgiving operators do not skip the check below, so if either member is absent,
        // construction throws instead of the first Compare.
        _utcLastModifiedField = versionStampType.GetField("_utcLastModified", BindingFlags.NonPublic | BindingFlags.Instance)!;
        _getGlobalVersionMethod = versionStampType.GetMethod("GetGlobalVersion", BindingFlags.NonPublic | BindingFlags.Static)!;

        if (_utcLastModifiedField == null || _getGlobalVersionMethod == null)
        {
            throw new InvalidOperationException("Unable to find necessary fields or methods on VersionStamp.");
        }
    }

    public int Compare(VersionStamp x, VersionStamp y)
    {
        var utcLastModifiedX = (DateTime)_utcLastModifiedField.GetValue(x)!;
        var utcLastModifiedY = (DateTime)_utcLastModifiedField.GetValue(y)!;

        // The earlier timestamp sorts first. The global version is only read when the two
        // timestamps are equal.
        var dateTimeComparison = utcLastModifiedX.CompareTo(utcLastModifiedY);
        if (dateTimeComparison != 0)
        {
            return dateTimeComparison;
        }

        // GetGlobalVersion is static and takes the stamp as its single argument, so the invoke
        // target is null.
        var globalVersionX = (int)_getGlobalVersionMethod.Invoke(null, new object[] { x })!;
        var globalVersionY = (int)_getGlobalVersionMethod.Invoke(null, new object[] { y })!;

        return globalVersionX.CompareTo(globalVersionY);
    }
}
