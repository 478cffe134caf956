using System;
using System.Reactive.Concurrency;
using KellermanSoftware.CompareNetObjects;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using System.Collections.Generic;
using System.Numerics;
using System.Reactive.Disposables;
using Force.DeepCloner;

namespace TordaLor.Services;

/// <summary>
/// Implements a comparison service for comparing objects and their states.
/// </summary>
internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();

    /// <summary>
    /// Built once from the shared config; the default Compare overload reuses this instance for
    /// every call.
    /// </summary>
    private readonly CompareLogic compareLogic;
    /// <summary>
    /// Shared defaults: at most 255 differences are collected, statics are skipped, doubles and
    /// decimals within 0.01 count as equal, and members marked ComparisonIgnore are left out.
    /// </summary>
    private readonly ComparisonConfig comparisonConfig = new()
    {
        MaxDifferences = 255,
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DoublePrecision = 0.01,
        DecimalPrecision = 0.01m,
        AttributesToIgnore = new List<Type>
        {
            typeof(ComparisonIgnoreAttribute),
        },
        CustomComparers = new List<BaseTypeComparer>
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

    /// <summary>
    /// The serializer argument is accepted but not used by this class.
    /// </summary>
    public ComparisonService(IConfigSerializer serializer)
    {
        compareLogic = new CompareLogic(comparisonConfig);
    }

    /// <summary>
    /// Compares two objects for equality and returns the result of the comparison.
    /// </summary>
    /// <param name="left">The first object to compare.</param>
    /// <param name="right">The second object to compare.</param>
    /// <returns>The result of the comparison as a <see cref="ComparisonResult"/> object.</returns>
    public ComparisonResult Compare(object left, object right)
    {
        // Failures are logged with only the type names of both sides and then rethrown unchanged,
        // so callers still see the original exception.
        try
        {
            return compareLogic.Compare(left, right);
        }
        catch (Exception e)
        {
            Log.Warn($"Failed to compare by configured {nameof(IComparisonService)}, left={left?.GetType().FullName ?? "NULL"}, right={right?.GetType().FullName ?? "NULL"}, ex: {e.GetType().FullName}");
            throw;
        }
    }

    /// <summary>
    ///     Compares two objects using a custom configuration.
    /// </summary>
    /// <param name="left">The first object to compare.</param>
    /// <param name="right">The second object to compare.</param>
    /// <param name="configurator">The configurator action to customize the comparison configuration.</param>
    /// <returns>The result of the comparison as a ComparisonResult object.</returns>
    public ComparisonResult Compare(object left, object right, Action<ComparisonConfig> configurator)
    {
        try
        {
            // The shared config is deep-cloned first so the configurator cannot alter the defaults
            // used by the cached compareLogic or by later calls.
            var customConfig = comparisonConfig.DeepClone();
            configurator(customConfig);
            // A new CompareLogic is built per call, so custom configurations cost one extra
            // construction each time.
            return new CompareLogic(customConfig).Compare(left, right);
        }
        catch (Exception e)
        {
            // Logged at error level here, while the default overload logs at warning level.
            Log.Error($"Failed to compare by configured {nameof(IComparisonService)}, left={left?.GetType().FullName ?? "NULL"}, right={right?.GetType().FullName ?? "NULL"}, ex: {e.GetType().FullName}");
            throw;
        }
    }
}
