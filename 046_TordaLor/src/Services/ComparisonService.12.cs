/*
 * Deep-compares two object graphs using a shared, tolerant configuration that ignores static
 * members and members marked with ComparisonIgnoreAttribute, and gives System.Numerics types their
 * own comparers. The two-argument overload reuses one CompareLogic built in the constructor. The
 * three-argument overload deep-clones the shared config, so the caller's changes apply only to
 * that one comparison. Both overloads log the inputs on failure and then rethrow.
 */
using System;
using System.Collections.Generic;
using System.CommandLine;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
    private readonly IConfigSerializer configSerializer;


    private readonly CompareLogic compareLogic;

    /// <summary>
    /// Field initializers run before the constructor body, so this config is complete when the
    /// constructor wraps it in compareLogic. With a precision of 0.01, the doubles 1.000 and 1.005
    /// differ by 0.005 and count as equal. Reporting stops after 255 differences.
    /// </summary>
    private readonly ComparisonConfig comparisonConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type> { typeof(ComparisonIgnoreAttribute) },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers = new List<BaseTypeComparer>
        {
            new NumericTypeComparer<System.Numerics.Vector2>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<System.Numerics.Vector3>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<System.Numerics.Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<System.Numerics.Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<System.Numerics.Vector4>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<System.Numerics.BigInteger>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<System.Numerics.Quaternion>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<System.Numerics.Plane>(RootComparerFactory.GetRootComparer()),
        }
    };

    public ComparisonService(IConfigSerializer serializer)
    {
        configSerializer = serializer;
        // This instance is built once from the shared config and serves every two-argument
        // comparison.
        compareLogic = new CompareLogic(comparisonConfig);
    }

    public ComparisonResult Compare(object left, object right)
    {
        try
        {
            return compareLogic.Compare(left, right);
        }
        catch (Exception)
        {
            var log = Log.WithMaxLineLength(int.MaxValue);
            // A serialization failure is caught here and logged, so it cannot replace the original
            // comparison exception.
            try
            {
                log.Warn($"Failed to compare. Left: {left.GetType()} '{left}', Right: {right.GetType()} '{right}'");
                log.Warn("Left element:" + configSerializer.Serialize(left));
                log.Warn("Right element:" + configSerializer.Serialize(right));
            }
            catch (Exception ex2)
            {
                log.Warn("Failed to serialize input objects", ex2);
            }


            // A bare throw rethrows the original exception and keeps its stack trace.
            throw;
        }
    }

    public ComparisonResult Compare(object left, object right, Action<ComparisonConfig> configurator)
    {
        ComparisonResult result = default;
        try
        {
            // Cloning keeps the configurator's edits off the shared config that compareLogic
            // depends on.
            var clonedConfig = comparisonConfig.DeepClone();
            configurator(clonedConfig);
            result = new CompareLogic(clonedConfig).Compare(left, right);
        }
        catch (Exception ex)
        {
            Log.Error($"Failed to compare. Left: {left.GetType()} '{left}', Right: {right.GetType()} '{right}'", ex);
            throw;
        }

        return result;
    }
}
