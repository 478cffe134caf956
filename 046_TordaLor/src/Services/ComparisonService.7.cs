/*
 * Deep-compares object graphs through a shared CompareNetObjects configuration, and logs and
 * rethrows any comparison failure. Callers can also tweak a private copy of that configuration for
 * a single call. The file also provides a sleep that can be cut short by a cancellation token, and
 * a byte-array pool that allocates a new array for every rental.
 */
using System;
using KellermanSoftware.CompareNetObjects;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using Force.DeepCloner;

namespace TordaLor.Services;

internal sealed class ObjectComparisonService : IComparisonService
{
    private readonly IConfigSerializer serializer;

    private readonly CompareLogic deepComparer;

    /// <summary>
    /// Doubles and decimals within 0.01 of each other count as equal, so 1.004 and 1.0 match.
    /// Collection stops after 255 differences. Members marked with ComparisonIgnoreAttribute are
    /// skipped, and the listed System.Numerics types are routed to dedicated comparers.
    /// </summary>
    private readonly ComparisonConfig config = new ComparisonConfig
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = [typeof(ComparisonIgnoreAttribute)],
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers = [
            new ExactTypeComparer<System.Numerics.Vector2>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Vector3>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Vector4>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.BigInteger>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Quaternion>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Plane>(RootComparerFactory.GetRootComparer())
        ],
    };

    public ObjectComparisonService(IConfigSerializer serializer)
    {
        this.serializer = serializer;
        // One CompareLogic is built from the shared config and reused by every plain Compare call.
        deepComparer = new CompareLogic(config);
    }

    public ComparisonResult Compare(object lhs, object rhs)
    {
        try
        {
            return deepComparer.Compare(lhs, rhs);
        }
        catch (Exception ex)
        {
            var log = Log.WithMaxLineLength(int.MaxValue);
            // The logging is wrapped in its own try, so an error while formatting or serializing
            // cannot replace the original exception, which the bare throw rethrows with its stack
            // intact.
            try
            {
                log.Warn($"Failed statically compare objects of type {lhs.GetType()} ({lhs}) and {rhs.GetType()} ({rhs})");
                if (Log.IsDebugEnabled)
                {
                    log.Warn("LHS: " + serializer.Serialize(rhs));
                    log.Warn("RHS: " + serializer.Serialize(lhs));
                }
            }
            catch (Exception exDetailed)
            {
                log.Warn("Failed detailed logging", exDetailed);
            }

            throw;
        }
    }

    public ComparisonResult Compare(object lhs, object rhs, Action<ComparisonConfig> configurator)
    {
        try
        {
            // Deep-cloning the config keeps the configurator's changes out of the shared config
            // and the cached comparer.
            var configCopy = config.DeepClone();
            configurator(configCopy);
            return new CompareLogic(configCopy).Compare(lhs, rhs);
        }
        catch (Exception e)
        {
            Log.Error($"Failed to compare objects of types {lhs.GetType()} ({lhs}) and {rhs.GetType()} ({rhs})", e);
            throw;
        }
    }

    private static readonly IFluentLog Log = typeof(ObjectComparisonService).PrepareLogger();
}

internal sealed class WaitHandleSleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan dueTime, System.Threading.CancellationToken token = default(System.Threading.CancellationToken))
    {
        // Blocks for dueTime, or returns early once the token is cancelled.
        token.WaitHandle.WaitOne(dueTime);
    }

    public void Sleep(double dueTime, System.Threading.CancellationToken token = default(System.Threading.CancellationToken))
    {
        // The double is truncated to whole milliseconds, so 2.9 waits 2 ms.
        token.WaitHandle.WaitOne((int)dueTime);
    }
}

/// <summary>
/// Each Rent allocates a fresh array and Return keeps nothing, so arrays are simply left to the
/// garbage collector.
/// </summary>
internal sealed class ByteArrayMemoryPool : IMemoryPool, Newtonsoft.Json.IArrayPool<byte>
{
    public byte[] Rent(int length)
    {
        return new byte[length];
    }

    public void Return(byte[] array)
    {
    }

    public PinnedMemoryBuffer RentPinnedBuffer(int capacity)
    {
        return new PinnedMemoryBuffer(this, capacity);
    }
}
