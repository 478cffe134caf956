/*
 * Deep-compares two object graphs under one shared configuration: doubles and decimals within
 * 0.01, static members and ComparisonIgnoreAttribute members skipped, at most 255 differences
 * collected. The two-argument overload reuses a CompareLogic built once in the constructor. The
 * overload with a configure action works on a deep clone of that configuration. Both log the
 * operands on failure and rethrow.
 */
using System;
using System.Collections.Concurrent;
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
    private readonly IConfigSerializer configSerializer;
    private readonly CompareLogic compareLogic;
    /// <summary>
    /// With a 0.01 tolerance, 1.004 and 1.0 compare equal; listed System.Numerics types get their
    /// own comparers.
    /// </summary>
    private readonly ComparisonConfig comparisonConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type>() {typeof(ComparisonIgnoreAttribute)},
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers =
            new List<BaseTypeComparer>()
            {
                new ObjectEqualityComparer<Vector2>(RootComparerFactory.GetRootComparer()),
                new ObjectEqualityComparer<Vector3>(RootComparerFactory.GetRootComparer()),
                new ObjectEqualityComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
                new ObjectEqualityComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
                new ObjectEqualityComparer<Vector4>(RootComparerFactory.GetRootComparer()),
                new ObjectEqualityComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
                new ObjectEqualityComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
                new ObjectEqualityComparer<Plane>(RootComparerFactory.GetRootComparer()),
            }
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
            var log = Log.WithMaxLineLength(int.MaxValue);
            // Dumping can throw itself (ToString or serialization); that error is only logged so
            // the original comparison exception still propagates.
            try
            {
                log.Warn($"Comparing {first.GetType()}:\n{first}\nwith {second.GetType()}:\n{second}");
                log.Warn("Left object: " + configSerializer.Serialize(first));
                log.Warn("Right object: " + configSerializer.Serialize(second));
            }
            catch (Exception e2)
            {
                log.Warn($"Comparison error", e2);
            }

            // A bare throw keeps the original exception and stack trace.
            throw;
        }
    }

    public ComparisonResult Compare(
        object first,
        object second,
        Action<ComparisonConfig> configure)
    {
        try
        {
            // Cloning keeps configure's changes off the shared comparisonConfig, so later calls
            // and the cached compareLogic keep the defaults.
            var config = comparisonConfig.DeepClone();
            configure(config);
            return new CompareLogic(config).Compare(first, second);
        }
        catch (Exception e)
        {
            // Exceptions from configure also land here; unlike the first overload, only the
            // ToString forms are logged, without serialization.
            Log.Error($"Comparing {first.GetType()}:\n{first}\nwith {second.GetType()}:\n{second}", e);
            throw;
        }
    }
}
