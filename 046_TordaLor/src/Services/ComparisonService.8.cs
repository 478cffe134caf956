/*
 * Deep-compares two object graphs using CompareNetObjects with one shared default configuration.
 * That configuration allows 0.01 tolerance for doubles and decimals and stops after 255
 * differences. It skips members marked with ComparisonIgnoreAttribute, leaves out static fields
 * and properties, and adds comparers for numeric structs and BigInteger. The two-argument overload
 * reuses one prebuilt CompareLogic. The three-argument overload edits a private copy of the
 * defaults instead. Both overloads log the operands on failure and rethrow the original exception.
 */
using System;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using System.Collections.Generic;
using System.Numerics;

namespace TordaLor.Services; 

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
        
    private readonly IConfigSerializer configSerializer;
    private readonly CompareLogic compareLogic;

    /// <summary>
    /// Both overloads start from this instance, so it must stay unmodified after construction;
    /// per-call edits go to a clone.
    /// </summary>
    private readonly ComparisonConfig defaultComparisonConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type>
        {
            typeof(ComparisonIgnoreAttribute)
        },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01M,
        CustomComparers = new List<BaseTypeComparer>
        {
            new GenericTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new GenericTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new GenericTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new GenericTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new GenericTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new GenericTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new GenericTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new GenericTypeComparer<Plane>(RootComparerFactory.GetRootComparer())
        },
    };

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        // One engine built here serves every call of the two-argument overload.
        compareLogic = new CompareLogic(defaultComparisonConfig);
    }

    public ComparisonResult Compare(object a, object b)
    {
        try
        {
            return compareLogic.Compare(a, b);
        }
        catch (Exception)
        {
            // Lifts the line length cap so the full serialized dumps of both operands are logged.
            var aSafeString = Log.WithMaxLineLength(int.MaxValue);
            try
            {
                aSafeString.Warn($"Failed to compare {a.GetType()}=[{a}] and {b.GetType()}=[{b}]");
                aSafeString.Warn("A:" + configSerializer.Serialize(a));
                aSafeString.Warn("B:" + configSerializer.Serialize(b));
            }
            catch (Exception ex)
            {
                // A failure while describing or serializing the operands is only logged, so the
                // comparison exception below still propagates.
                aSafeString.Warn("Failed to serialize comparison objects", ex);
            }
            
            // Rethrowing with a bare throw keeps the original stack trace for the caller.
            throw;
        }
    }

    public ComparisonResult Compare(object a, object b, Action<ComparisonConfig> configEditor)
    {
        ComparisonResult lRetVal;
        try
        {
            // A deep clone is needed because a shallow copy would share the ignore-attribute and
            // comparer lists, letting the editor's changes leak into the defaults.
            var customConfig = defaultComparisonConfig.DeepClone();
            configEditor(customConfig);
            lRetVal = new CompareLogic(customConfig).Compare(a, b);
        }
        catch (Exception e)
        {
            Log.Error($"Failed to compare {a.GetType()}=[{a}] and {b.GetType()}=[{b}]", e);
            throw;
        }

        return lRetVal;
    }
}
