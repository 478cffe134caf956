/*
 * Compares two object graphs with a deep comparer whose settings are fixed here: a tolerance of
 * 0.01 for doubles and decimals, a cap of 255 differences, members marked with the ignore
 * attribute skipped, and typed comparers for the vector, matrix, quaternion, plane and big-integer
 * types. The two-argument overload reuses one shared comparer. The other overload clones the
 * shared settings, lets the caller edit the clone and builds a new comparer from it. Both
 * overloads log a failure and rethrow it.
 */
using System.Collections.Generic;
using System.Numerics;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using System;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
    private readonly IConfigSerializer configSerializer;
    private readonly CompareLogic comparer;
    private readonly ComparisonConfig comparisonConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type> {typeof(ComparisonIgnoreAttribute)},
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers = new List<BaseTypeComparer>
        {
            new TypedObjectComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new TypedObjectComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new TypedObjectComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new TypedObjectComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new TypedObjectComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new TypedObjectComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new TypedObjectComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new TypedObjectComparer<Plane>(RootComparerFactory.GetRootComparer()),
        },
    };

    public ComparisonService(
        IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        // Field initializers run before this body, so the settings are complete when the shared
        // comparer is built from them.
        comparer = new CompareLogic(comparisonConfig);
    }

    public ComparisonResult Compare(object expected, object actual)
    {
        try
        {
            return comparer.Compare(expected, actual);
        }
        catch (Exception)
        {
            var log = Log.WithMaxLineLength(int.MaxValue);
            // The dumps are guarded separately, so a serializer failure is logged and the original
            // exception still reaches the caller.
            try
            {
                log.Warn($"Failed to compare {expected.GetType()}[{expected}] against {actual.GetType()}[{actual}]");
                log.Warn("Expected:\n" + configSerializer.Serialize(expected));
                log.Warn("Actual:\n" + configSerializer.Serialize(actual));
            }
            catch (Exception ex)
            {
                log.Warn("Failed to serialize comparison target", ex);
            }
            // Using a bare throw keeps the original stack trace.
            throw;
        }
    }

    public ComparisonResult Compare(object expected, object actual, Action<ComparisonConfig> configModifier)
    {
        try
        {
            // The deep clone keeps the caller's edits out of the shared settings that the other
            // overload uses.
            var modifiedConfig = comparisonConfig.DeepClone();
            configModifier.Invoke(modifiedConfig);
            var logic = new CompareLogic(modifiedConfig);
            return logic.Compare(expected, actual);
        }
        catch (Exception e)
        {
            Log.Error($"Failed to compare {expected.GetType()}[{expected}] against {actual.GetType()}[{actual}]", e);
            throw;
        }
    }
}
