/*
 * Compares object graphs with CompareNetObjects using one shared base configuration, and provides
 * a cancellable sleep. The plain comparison reuses one CompareLogic built from that configuration.
 * The configurable comparison deep-clones it, lets the caller adjust the copy and builds a fresh
 * CompareLogic. On failure both comparisons log the inputs and rethrow. Sleeping waits on the
 * token's wait handle, so cancellation ends the wait early without throwing.
 */
using System;
using System.Numerics;
using System.Threading;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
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
    /// Base settings: doubles and decimals within 0.01 count as equal, comparison stops after 255
    /// differences, and static members and members marked with the ignore attribute are skipped.
    /// </summary>
    private readonly ComparisonConfig prototypeConfig = new()
    {
        AttributesToIgnore = {typeof(ComparisonIgnoreAttribute)},
        DoublePrecision = 0.01,
        DecimalPrecision = 0.01m,
        MaxDifferences = 255,
        CompareStaticFields = false,
        CompareStaticProperties = false,
        CustomComparers =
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

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        // Field initializers run before this body, so the prototype is already built here.
        compareLogic = new CompareLogic(prototypeConfig);
    }

    public ComparisonResult Compare(object lhs, object rhs)
    {
        try
        {
            return compareLogic.Compare(lhs, rhs);
        }
        catch (Exception)
        {
            var slog = Log.WithMaxLineLength(int.MaxValue);
            // Dumping state can itself throw; that failure is logged and swallowed so that the
            // rethrow below still raises the original comparison exception.
            try
            {
                slog.Warn($"{lhs.GetType()} {lhs} compared with {rhs.GetType()} {rhs}");
                slog.Warn($"State of LHS {lhs}:\n{configSerializer.Serialize(lhs)}");
                slog.Warn($"State of RHS {rhs}:\n{configSerializer.Serialize(rhs)}");
            }
            catch (Exception logException)
            {
                slog.Warn("Failed to dump object state to log", logException);
            }
            throw;
        }
    }

    public ComparisonResult Compare(object lhs, object rhs, Action<ComparisonConfig> cfgFactory)
    {
        try
        {
            // Cloning keeps the caller's adjustments out of the shared prototype and the cached
            // comparer.
            var config = prototypeConfig.DeepClone();
            cfgFactory(config);

            var localLog = new CompareLogic(config);
            return localLog.Compare(lhs, rhs);
        }
        catch (Exception ex)
        {
            Log.Error($"Failed to compare {lhs.GetType()} {lhs} with {rhs.GetType()} {rhs}", ex);
            throw;
        }
    }
}

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan delay, CancellationToken token = default)
    {
        token.WaitHandle.WaitOne(delay);
    }

    public void Sleep(double delay, CancellationToken token = default)
    {
        // The value is taken as milliseconds and truncated, so 2.9 waits 2 ms.
        token.WaitHandle.WaitOne((int)delay);
    }
}
