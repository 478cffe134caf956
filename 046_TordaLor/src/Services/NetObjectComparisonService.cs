/*
 * Deep-compares two object graphs with CompareNetObjects under one shared configuration: doubles
 * and decimals match within 0.01, at most 255 differences are reported, members carrying the
 * ignore attribute are skipped, and the listed System.Numerics types are compared with their own
 * equality. Each comparison failure is logged and then rethrown. Waits are done on a cancellation
 * token's wait handle, so cancelling the token ends a sleep early.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Services;
using Force.DeepCloner;

#nullable enable
namespace TordaLor.Services;

internal sealed class NetObjectComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(NetObjectComparisonService).PrepareLogger();
    private readonly IConfigSerializer configSerializer;
    private readonly CompareLogic compareLogic;
    /// <summary>
    /// Template settings that stay unchanged after construction; the patching overload works on a
    /// deep copy.
    /// </summary>
    private readonly ComparisonConfig config;

    public NetObjectComparisonService(
        IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        config = new ComparisonConfig
        {
            DoublePrecision = 0.01,
            MaxDifferences = 255,
            AttributesToIgnore = new List<Type> { typeof(ComparisonIgnoreAttribute) },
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
            CompareStaticFields = false,
            CompareStaticProperties = false,
            DecimalPrecision = 0.01M,
        };
        // Built once and reused by every call to the two-argument overload.
        compareLogic = new CompareLogic(config);
    }

    public ComparisonResult Compare(object? lhs, object? rhs)
    {
        try
        {
            return compareLogic.Compare(lhs, rhs);
        }
        catch (Exception)
        {
            // Lifts the line-length limit so the dumped objects are logged in full.
            var log = Log.WithMaxLineLength(int.MaxValue);
            // Kept in its own try so that an error while serializing or logging cannot replace the
            // original exception; the bare throw below rethrows that original with its stack
            // trace.
            try
            {
                log.Warn($"Comparison failed, lhs type: {lhs?.GetType()}, object:\n{lhs}\nrhs type: {rhs?.GetType()}, object:\n{rhs}");
                log.Warn(StringProvider.GetString(7064) + configSerializer.Serialize(lhs));
                log.Warn(StringProvider.GetString(7035) + configSerializer.Serialize(rhs));
            }
            catch (Exception e)
            {
                log.Warn("Exception on log diff", e);
            }

            throw;
        }
    }

    public ComparisonResult Compare(object? lhs, object? rhs, Action<ComparisonConfig> patchConfigAction)
    {
        var result = default(ComparisonResult);
        try
        {
            // The deep copy lets the patch affect only this call and never the shared template.
            var config = this.config.DeepClone();
            patchConfigAction(config);
            result = new CompareLogic(config).Compare(lhs, rhs);
        }
        catch (Exception ex)
        {
            Log.Error($"Comparison failed, lhs type: {lhs?.GetType()}, object:\n{lhs}\nrhs type: {rhs?.GetType()}, object:\n{rhs}", ex);
            throw;
        }

        return result;
    }
}

internal sealed class ThreadSleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan span, CancellationToken cancellationToken = default)
    {
        // Returns once the span elapses or the token is cancelled. It throws nothing on
        // cancellation, so callers must check the token themselves.
        cancellationToken.WaitHandle.WaitOne(span);
    }

    public void Sleep(double milliseconds, CancellationToken cancellationToken = default)
    {
        // The cast drops the fraction, so 2.9 ms waits 2 ms.
        cancellationToken.WaitHandle.WaitOne((int)milliseconds);
    }
}
