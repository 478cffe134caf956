/*
 * Compares two object graphs member by member with the CompareNetObjects library and returns the
 * differences found. One tolerant configuration per instance backs a reusable CompareLogic built
 * in the constructor, while the overload that takes a builder works on a deep copy of that
 * configuration. When a comparison throws, the objects are logged, with serialized content in the
 * first overload, and the exception is rethrown to the caller.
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

    /// <summary>
    /// Doubles and decimals within 0.01 of each other count as equal, so 1.000 against 1.005 gives
    /// no difference; at most 255 differences are collected, ComparisonIgnoreAttribute members and
    /// static members are skipped, and the listed vector, matrix and numeric types are compared as
    /// whole values.
    /// </summary>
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
            new TypedValueComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new TypedValueComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new TypedValueComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new TypedValueComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new TypedValueComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new TypedValueComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new TypedValueComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new TypedValueComparer<Plane>(RootComparerFactory.GetRootComparer()),
        }
    };

    private readonly CompareLogic compareLogic;

    public ComparisonService(IConfigSerializer serializer)
    {
        configSerializer = serializer;
        // Built once and reused by every call of the two-argument overload.
        compareLogic = new CompareLogic(comparisonConfig);
    }

    public ComparisonResult Compare(object? obj1, object? obj2)
    {
        try
        {
            return compareLogic.Compare(obj1, obj2);
        }
        catch (Exception)
        {
            var logger = Log.WithMaxLineLength(int.MaxValue);
            // Logging has its own try so that a failure to format or serialize an object is only
            // logged and the original comparison exception still propagates.
            try
            {
                logger.Warn($"Failed to compare object1 [{obj1?.GetType()}]: {obj1}; object2 [{obj2?.GetType()}]: {obj2}");
                if (obj1 is not null)
                {
                    logger.Warn(@"Obj1 content: " + configSerializer.Serialize(obj1));
                }

                if (obj2 is not null)
                {
                    logger.Warn(@"Obj2 content: " + configSerializer.Serialize(obj2));
                }
            }
            catch (Exception e)
            {
                logger.Warn("Failed to log failed object compare", e);
            }

            // A bare throw keeps the original stack trace.
            throw;
        }
    }

    public ComparisonResult Compare(object? obj1, object? obj2, Action<ComparisonConfig> comparisonConfigBuilder)
    {
        try
        {
            // Cloning keeps the builder's changes out of the shared configuration and the cached
            // CompareLogic.
            var newConfig = comparisonConfig.DeepClone();
            comparisonConfigBuilder(newConfig);
            return new CompareLogic(newConfig).Compare(obj1, obj2);
        }
        catch (Exception e)
        {
            Log.Error($"Failed to compare object1 [{obj1?.GetType()}]: {obj1}; object2 [{obj2?.GetType()}]: {obj2}", e);
            throw;
        }
    }
}
