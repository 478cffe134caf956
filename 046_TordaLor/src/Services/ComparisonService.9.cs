/*
 * Wraps a Compare-NET-Objects `CompareLogic` behind `IComparisonService`, sharing one tolerance
 * and ignore configuration across every comparison. The plain overload reuses a comparer built
 * once in the constructor. The tunable overload deep-clones that configuration for a single call.
 * Both rethrow comparison failures after logging the two inputs.
 */
using System;
using System.Collections.Generic;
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

    /// <summary>
    /// Doubles and decimals within 0.01 count as equal, comparison stops after 255 differences, and
    /// members marked `ComparisonIgnoreAttribute` are skipped.
    /// </summary>
    private readonly ComparisonConfig comparisonConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type> {typeof (ComparisonIgnoreAttribute)},
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01M,
        CustomComparers = new List<BaseTypeComparer>
        {
            new ElementTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new ElementTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),

            new ElementTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new ElementTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),

            new ElementTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new ElementTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new ElementTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new ElementTypeComparer<Plane>(RootComparerFactory.GetRootComparer()),
        }
    };

    private readonly CompareLogic comparer;
    private readonly IConfigSerializer configSerializer;

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        // Built once from the shared configuration and reused by every untuned call.
        comparer = new CompareLogic(comparisonConfig);
    }

    public ComparisonResult Compare(object objA, object objB)
    {
        try
        {
            return comparer.Compare(objA, objB);
        }
        catch (Exception)
        {
            var logger = Log.WithMaxLineLength(int.MaxValue);
            // Logging sits in its own try, so a failing `ToString` or serializer cannot replace
            // the original exception that `throw` rethrows with its stack trace.
            try
            {
                logger.Warn($@"Failed to compare objects of different type: {objA.GetType()} {objA}, and: {objB.GetType()} {objB}");
                logger.Warn("Failing Object 1: " + configSerializer.Serialize(objA));
                logger.Warn("Failing Object 2: " + configSerializer.Serialize(objB));
            }
            catch (Exception ex)
            {
                logger.Warn("Failed to log failed comparison", ex);
            }

            throw;
        }
    }

    public ComparisonResult Compare(object objA, object objB, Action<ComparisonConfig> tune)
    {
        try
        {
            // The clone lets `tune` change settings for this call only, leaving the shared
            // configuration and cached comparer untouched.
            var comparisonConfig = this.comparisonConfig.DeepClone();
            tune(comparisonConfig);
            // A fresh `CompareLogic` is needed on every call because the tuned configuration
            // differs per call.
            var localComparer = new CompareLogic(comparisonConfig);
            var result = localComparer.Compare(objA, objB);

            return result;
        }
        catch (Exception e)
        {
            Log.Error($@"Failed to compare objects of different type: {objA.GetType()} {objA}, and: {objB.GetType()} {objB}", e);
            throw;
        }
    }
}
