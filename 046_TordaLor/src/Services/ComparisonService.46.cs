/*
 * Deep-compares two object graphs with the CompareNetObjects library, using one shared
 * configuration: at most 255 differences, members marked with ComparisonIgnoreAttribute skipped,
 * static members ignored, a 0.01 tolerance for doubles and decimals, and custom comparers for
 * System.Numerics types. The two-argument Compare reuses a CompareLogic built once in the
 * constructor. The overload with overrides builds a new CompareLogic for each call instead. Both
 * overloads log a failure and then rethrow it.
 */
using System;
using KellermanSoftware.CompareNetObjects;
using System.Numerics;
using System.Runtime.CompilerServices;
using Force.DeepCloner;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using PropertyBinder;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog log = typeof(ComparisonService).PrepareLogger();

    /// <summary>
    /// With DoublePrecision 0.01, values such as 1.000 and 1.005 differ by less than the tolerance
    /// and are reported as equal.
    /// </summary>
    private readonly ComparisonConfig comparisonConfig = new()
    {
        MaxDifferences = 255,
        AttributesToIgnore = [typeof(ComparisonIgnoreAttribute)],
        CompareStaticProperties = false,
        CompareStaticFields = false,
        DoublePrecision = 0.01,
        DecimalPrecision = 0.01m,
        CustomComparers = [
            new NumericTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<Plane>(RootComparerFactory.GetRootComparer())
        ],
    };

    private readonly CompareLogic compareLogic;
    private readonly IConfigSerializer configSerializer;

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        compareLogic = new CompareLogic(comparisonConfig);
    }

    public ComparisonResult Compare(object left, object right, Action<ComparisonConfig> overrides)
    {
        ComparisonResult result;
        try
        {
            // Cloning first keeps the caller's overrides out of the shared configuration, which
            // the constructor's compareLogic also uses.
            var config = comparisonConfig.DeepClone();
            overrides(config);

            var cmpLogic = new CompareLogic(config);
            result = cmpLogic.Compare(left, right);
        }
        catch (Exception e)
        {
            log.Error($"Failed to compare {left.GetType()}:\n{left}\nto {right.GetType()}:\n{right}", e);
            throw;
        }

        return result;
    }

    public ComparisonResult Compare([NotNull] object left, [NotNull] object right)
    {
        try
        {
            return compareLogic.Compare(left, right);
        }
        catch (Exception e)
        {
            // The serialization steps below can throw too, so they sit in their own try block; any
            // failure there is only logged, and the original comparison exception is still
            // rethrown.
            var fluentLog = log.WithMaxLineLength(int.MaxValue);
            try
            {
                fluentLog.Warn($"Failed to compare {left.GetType()}:\n{left}\nto {right.GetType()}:\n{right}");
                fluentLog.Warn($"Left node: {configSerializer.Serialize(left)}");
                fluentLog.Warn($"Right node: {configSerializer.Serialize(right)}");
            }
            catch (Exception inner)
            {
                fluentLog.Warn("Failed to display information about comparison failure", inner);
            }

            // A bare throw keeps the original stack trace of the comparison failure.
            throw;
        }
    }
}
