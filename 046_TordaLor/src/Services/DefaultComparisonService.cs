/*
 * Compares two object graphs member by member with CompareNetObjects under one shared
 * configuration, then logs and rethrows if the comparison throws. The shared rules treat doubles
 * and decimals within 0.01 as close enough, stop after 255 differences, skip members marked
 * ComparisonIgnoreAttribute and all static members, and route the listed numeric types through
 * DefaultEqualityTypeComparer. The two-argument Compare reuses one CompareLogic built in the
 * constructor. The overload taking an action applies the caller's tweaks to a private copy of the
 * settings.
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

internal sealed class DefaultComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(DefaultComparisonService).PrepareLogger();

    private readonly IConfigSerializer configSerializer;
    private readonly CompareLogic compareLogic;
    /// <summary>
    /// The constructor's CompareLogic uses this instance, so changing it after construction would
    /// affect every later two-argument call.
    /// </summary>
    private readonly ComparisonConfig config = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type> {typeof(ComparisonIgnoreAttribute)},
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01M,
        CustomComparers = new List<BaseTypeComparer>
        {
            new DefaultEqualityTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new DefaultEqualityTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new DefaultEqualityTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new DefaultEqualityTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new DefaultEqualityTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new DefaultEqualityTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new DefaultEqualityTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new DefaultEqualityTypeComparer<Plane>(RootComparerFactory.GetRootComparer()),
        },
    };

    public DefaultComparisonService(IConfigSerializer cfgSerializer)
    {
        configSerializer = cfgSerializer;
        compareLogic = new CompareLogic(config);
    }

    public ComparisonResult Compare(object expected, object actual)
    {
        try
        {
            return compareLogic.Compare(expected, actual);
        }
        catch (Exception)
        {
            // Lifts the line-length limit only for these warnings, so the serialized objects are
            // logged in full.
            var log = Log.WithMaxLineLength(int.MaxValue);

            // Kept in its own try because a null argument makes GetType throw here; that error is
            // logged and the original exception is still rethrown.
            try
            {
                log.Warn(
                    $"Failed to compare object {expected.GetType()}:{expected} with {actual.GetType()}:{actual}");

                log.Warn($"First object: {configSerializer.Serialize(expected)}");

                log.Warn($"Second object: {configSerializer.Serialize(actual)}");
            }
            catch (Exception exx)
            {
                log.Warn("Failed to print diff properties", exx);
            }

            throw;
        }
    }

    public ComparisonResult Compare(object expected, object actual, Action<ComparisonConfig> action)
    {
        try
        {
            // Deep-cloned so the caller's action changes only this comparison, not the shared
            // settings.
            var comparisonConfig = config.DeepClone();
            action(comparisonConfig);

            var comparisonResult = new CompareLogic(comparisonConfig).Compare(expected, actual);
            return comparisonResult;
        }
        catch (Exception ex)
        {
            Log.Error($"Failed to compare object {expected.GetType()}:{expected} with {actual.GetType()}:{actual}", ex);
            throw;
        }
    }
}
