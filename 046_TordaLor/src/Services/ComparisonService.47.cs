/*
 * Deep-compares two object graphs with CompareNetObjects, using either one shared tolerance
 * configuration or a per-call copy adjusted by a caller's delegate. Failures are logged (the first
 * overload also logs serialized copies of both inputs) and then rethrown unchanged.
 */
using System;
using System.Numerics;
using KellermanSoftware.CompareNetObjects;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using Unity;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
    private readonly IConfigSerializer configSerializer;
    private readonly CompareLogic compareLogic;
    /// <summary>
    /// Doubles and decimals differing by at most 0.01 count as equal, so 1.004 and 1.0 match.
    /// Comparison stops after 255 differences, skips static members and members carrying
    /// ComparisonIgnoreAttribute, and compares the listed System.Numerics types through
    /// EqualityTypeComparer instead of walking their fields.
    /// </summary>
    private readonly ComparisonConfig comparisonConfig = new ComparisonConfig
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new()
        {
            typeof(ComparisonIgnoreAttribute),
        },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01M,
        CustomComparers = new()
        {
            new EqualityTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new EqualityTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new EqualityTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new EqualityTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new EqualityTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new EqualityTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new EqualityTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new EqualityTypeComparer<Plane>(RootComparerFactory.GetRootComparer()),
        }
    };

    public ComparisonService(
        IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        // Built once from the shared config and reused by every call to the two-argument Compare.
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
            var logger = Log.WithMaxLineLength(int.MaxValue);
            // Reporting runs in its own try so that a failure while formatting or serializing the
            // inputs is only logged and does not replace the original exception.
            try
            {
                logger.Warn($"Failed to compare objects of type {first.GetType()}/{first},{second.GetType()}/{second}");
                logger.Warn("First object: " + configSerializer.Serialize(second));
                logger.Warn("Second object: " + configSerializer.Serialize(first));
            }
            catch (Exception ex)
            {
                logger.Warn("Failed to deeply report an exception during comparison, swallowing the failure", ex);
            }

            // Rethrows the original comparison exception with its stack trace intact.
            throw;
        }
    }

    public ComparisonResult Compare(object first, object second, Action<ComparisonConfig> configurator)
    {
        try
        {
            // Cloning keeps the configurator's changes out of the shared comparisonConfig, so
            // later calls to either overload still see the default settings.
            var config = Force.DeepCloner.DeepClonerExtensions.DeepClone(comparisonConfig);
            configurator(config);
            var compareLogic = new CompareLogic(config);
            return compareLogic.Compare(first, second);
        }
        catch (Exception e)
        {
            var logger = Log;
            logger.Error($"Failed to compare objects of type {first.GetType()}/{first},{second.GetType()}/{second}", e);
            throw;
        }
    }
}
