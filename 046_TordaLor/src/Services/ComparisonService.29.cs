/*
 * Wraps CompareNetObjects deep comparison behind one shared configuration: double and decimal
 * values match within 0.01, at most 255 differences are collected, static members are skipped, and
 * members marked with ComparisonIgnoreAttribute are ignored. The two-argument Compare reuses the
 * single CompareLogic built in the constructor. The overload with a callback works on a copy of
 * the shared settings, so per-call changes never leak into them. Both overloads log the compared
 * objects when comparison throws, then rethrow the original exception.
 */
using System;
using System.Numerics;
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
    private readonly ComparisonConfig comparisonConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore =
        {
            typeof(ComparisonIgnoreAttribute)
        },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers =
        {
            new EqualityTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new EqualityTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new EqualityTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new EqualityTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new EqualityTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new EqualityTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new EqualityTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new EqualityTypeComparer<Plane>(RootComparerFactory.GetRootComparer()),
        },
    };

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        compareLogic = new CompareLogic(comparisonConfig);
    }

    public ComparisonResult Compare(object first, object second)
    {
        try
        {
            return compareLogic.Compare(first, second);
        }
        catch (Exception)
        {
            // An unlimited line length keeps the serialized objects from being cut off in the
            // warnings below.
            var log = Log.WithMaxLineLength(int.MaxValue);
            // Logging is guarded on its own so that a failure while formatting or serializing is
            // only reported, and the bare throw still rethrows the original comparison exception
            // with its stack trace.
            try
            {
                log.Warn($"Failed to compare {first.GetType()}:{first} vs {second.GetType()}:{second}");
                log.Warn($"Left failed object: {configSerializer.Serialize(first)}");
                log.Warn($"Right failed object: {configSerializer.Serialize(second)}");
            }
            catch (Exception ex)
            {
                log.Warn("Failed to serialize failed compared objects", ex);
            }

            throw;
        }
    }

    public ComparisonResult Compare(object first, object second, Action<ComparisonConfig> configure)
    {
        var result = default(ComparisonResult);
        try
        {
            // The callback edits a deep clone, because changing comparisonConfig itself would also
            // alter the shared settings used by later comparisons.
            var config = comparisonConfig.DeepClone();
            configure(config);
            {
                result = new CompareLogic(config).Compare(first, second);
            }
        }
        catch (Exception ex)
        {
            Log.Error($"Error occured while comparing {first.GetType()}:{first} and {second.GetType()}:{second}", ex);

            throw;
        }

        return result;
    }
}
