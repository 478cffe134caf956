/*
 * Compares two object graphs with CompareNetObjects. Doubles and decimals within 0.01 count as
 * equal, comparison stops after 255 differences, static members and members marked with
 * ComparisonIgnoreAttribute are skipped, and custom comparers handle System.Numerics vectors,
 * matrices, quaternions, planes and BigInteger. One CompareLogic built in the constructor serves
 * the plain overload, while the overload with a callback works on a deep copy of these settings.
 * Both overloads log a failed comparison and then rethrow it.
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

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
    private readonly IConfigSerializer configSerializer;
    private readonly CompareLogic compareLogic;
    private readonly ComparisonConfig comparisonConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type> { typeof(ComparisonIgnoreAttribute) },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers = new List<BaseTypeComparer>
        {
            new NumericTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new NumericTypeComparer<Plane>(RootComparerFactory.GetRootComparer()),
        }
    };

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        // Built once and reused by every call of the two-argument Compare.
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
            // Kept in its own try so that an error while formatting or serializing the objects is
            // logged separately and the original comparison exception still reaches the rethrow
            // below.
            try
            {
                log.Warn($@"Failed to compare objects: {first.GetType()} ({first}) and {second.GetType()} ({second}");
                log.Warn($"\tleft: {configSerializer.Serialize(first)}");
                log.Warn($"\tright: {configSerializer.Serialize(second)}");
            }
            catch (Exception e2)
            {
                log.Warn("failed to log", e2);
            }

            // A bare throw keeps the original exception and its stack trace.
            throw;
        }
    }

    public ComparisonResult Compare(object first, object second, Action<ComparisonConfig> configure)
    {
        try
        {
            // Deep-cloned so the callback's edits apply only to this call and never alter the
            // shared settings that compareLogic uses.
            var config = comparisonConfig.DeepClone();
            configure(config);
            return new CompareLogic(config).Compare(first, second);
        }
        catch (Exception e)
        {
            // Logs at error level with the exception attached, without the serialized dumps that
            // the other overload writes.
            Log.Error($@"Failed to compare objects: {first.GetType()} ({first}) and {second.GetType()} ({second}", e);
            throw;
        }
    }
}
