/*
 * Wraps an object-comparison library with a preset configuration, and supplies a cancellable
 * sleeper and a byte-array pool. The two-argument Compare reuses one CompareLogic built in the
 * constructor. The overload that takes a configure callback builds a fresh CompareLogic from a
 * copy of the preset. Both overloads log the operands on failure and rethrow.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using Newtonsoft.Json;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
    private readonly IConfigSerializer configSerializer;
    /// <summary>
    /// The tolerances of 0.01 make doubles 1.000 and 1.009 compare equal. At most 255 differences
    /// are collected, members marked with ComparisonIgnoreAttribute are skipped, and the listed
    /// numeric struct types go through a typed comparer.
    /// </summary>
    private readonly ComparisonConfig defaultConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type> {typeof(ComparisonIgnoreAttribute)},
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers = new List<BaseTypeComparer>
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

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        compareLogic = new CompareLogic(defaultConfig);
    }

    public ComparisonResult Compare(object lhs, object rhs)
    {
        try
        {
            return compareLogic.Compare(lhs, rhs);
        }
        catch (Exception)
        {
            var log = Log.WithMaxLineLength(int.MaxValue);
            // The nested try keeps a logging or serialization failure from replacing the original
            // exception, which the bare throw then rethrows with its stack intact.
            try
            {
                log.Warn($"Comparison error, lhs: {lhs.GetType()} {lhs}, rhs: {rhs.GetType()} {rhs}");
                log.Warn($"lhs: {configSerializer.Serialize(lhs)}");
                log.Warn($"rhs: {configSerializer.Serialize(rhs)}");
            }
            catch (Exception e)
            {
                log.Warn("Failed to serialize data for comparison issues", e);
            }

            throw;
        }
    }

    public ComparisonResult Compare(object lhs, object rhs, Action<ComparisonConfig> configure)
    {
        ComparisonResult result;
        try
        {
            // Cloning keeps the caller's callback from changing defaultConfig, which is the preset
            // every later call starts from.
            var config = defaultConfig.DeepClone();
            configure(config);
            var logic = new CompareLogic(config);
            result = logic.Compare(lhs, rhs);
            return result;
        }
        catch (Exception e)
        {
            Log.Error($"Comparison error, lhs: {lhs.GetType()} {lhs}, rhs: {rhs.GetType()} {rhs}", e);
            throw;
        }
    }
}

internal sealed class ThreadSleeper : ISleepProvider
{
    public void Sleep(TimeSpan timeout, CancellationToken cancellationToken = default)
    {
        // WaitOne returns early once the token is cancelled, so the sleep ends on timeout or on
        // cancellation, without throwing.
        cancellationToken.WaitHandle.WaitOne(timeout);
    }

    public void Sleep(double timeoutMs, CancellationToken cancellationToken = default)
    {
        // The cast drops the fraction, so 2.9 ms waits 2 ms.
        cancellationToken.WaitHandle.WaitOne((int) timeoutMs);
    }
}

internal sealed class BytePool : IMemoryPool, IArrayPool<byte>
{
    /// <summary>
    /// Each call allocates a new array of exactly minimumLength. Arrays are never reused, so Return
    /// has nothing to do.
    /// </summary>
    public byte[] Rent(int minimumLength)
    {
        return new byte[minimumLength];
    }

    public void Return(byte[] array)
    {
    }

    public PinnedMemoryBuffer RentPinnedBuffer(int size)
    {
        return new PinnedMemoryBuffer(this, size);
    }
}
