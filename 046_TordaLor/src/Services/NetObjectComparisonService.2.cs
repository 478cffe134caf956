/*
 * Compares two object states with CompareNetObjects and returns their differences as a
 * ComparisonResult. One shared ComparisonConfig holds the default tolerances, ignored members and
 * custom comparers for System.Numerics types. The CompareLogic built from it in the constructor
 * serves every plain comparison, while the second overload adjusts a deep copy of the config for
 * one call. Both overloads log a failure and rethrow it.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Reactive.Linq;
using Force.DeepCloner;
using JetBrains.Annotations;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class NetObjectComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(NetObjectComparisonService).PrepareLogger();

    private readonly IConfigSerializer configSerializer;

    private readonly CompareLogic compareLogic;

    /// <summary>
    /// Doubles and decimals that differ by up to 0.01 count as equal, and at most 255 differences
    /// are collected.
    /// </summary>
    private readonly ComparisonConfig currentConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type>() { typeof(ComparisonIgnoreAttribute) },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers = new List<BaseTypeComparer>()
        {
            new NumericTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<Plane>(RootComparerFactory.GetRootComparer()),
        },
    };

    public NetObjectComparisonService(
        IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        // Built once, so the two-argument Compare reuses it with the default settings instead of
        // rebuilding it per call.
        compareLogic = new CompareLogic(currentConfig);
    }

    public ComparisonResult Compare(object childState, object lastState)
    {
        try
        {
            return compareLogic.Compare(childState, lastState);
        }
        catch (Exception)
        {
            var log = Log.WithMaxLineLength(int.MaxValue);
            // Logging is guarded so that a failure in ToString, GetType on a null state or the
            // serializer is only logged and never replaces the comparison's own exception.
            try
            {
                log.Warn($"Failed to compare objects: {childState.GetType()} - {childState}, {lastState.GetType()} - {lastState}");

                log.Warn("Child state:" + configSerializer.Serialize(childState));
                log.Warn("Last state:" + configSerializer.Serialize(lastState));
            }
            catch (Exception ex)
            {
                log.Warn("Failed to serialize objects", ex);
            }

            // A bare throw rethrows the original exception with its stack trace.
            throw;
        }
    }

    public ComparisonResult Compare(object childState, object lastState, Action<ComparisonConfig> configFactory)
    {
        try
        {
            // Cloning keeps the caller's changes out of the shared default config and the cached
            // CompareLogic.
            var config = currentConfig.DeepClone();
            configFactory(config);
            return new CompareLogic(config).Compare(childState, lastState);
        }
        catch (Exception ex)
        {
            Log.Error($"Failed to compare objects: {childState.GetType()} - {childState}, {lastState.GetType()} - {lastState}", ex);
            throw;
        }
    }
}
