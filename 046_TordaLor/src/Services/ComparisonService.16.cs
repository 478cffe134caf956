/*
 * Deep-compares two object graphs using a fixed CompareNetObjects configuration. Doubles and
 * decimals match within 0.01, at most 255 differences are collected, members marked with
 * ComparisonIgnoreAttribute and static members are skipped, and the listed vector, matrix and
 * number types get their own comparers. The two-argument overload reuses one CompareLogic built in
 * the constructor. The three-argument overload works on a per-call copy of the settings. Either
 * overload logs details when comparison throws and then rethrows.
 */
using System;
using System.Collections.Generic;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using System.Numerics;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
        
    private readonly IConfigSerializer configSerializer;
    private readonly CompareLogic compareLogic;

    /// <summary>
    /// With DoublePrecision 0.01, 1.004 and 1.012 differ by 0.008 and count as equal.
    /// </summary>
    private readonly ComparisonConfig config = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type> { typeof(ComparisonIgnoreAttribute) },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers = new List<BaseTypeComparer>
        {
            new ExactTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Plane>(RootComparerFactory.GetRootComparer()),
        },
    };

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        // Built once from the shared config, so that config must stay unchanged after
        // construction.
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
            // Raises the line length limit to int.MaxValue for the serialized dumps below.
            var traceLog = Log.WithMaxLineLength(int.MaxValue);
            // Describing the inputs can itself throw, for example GetType on a null argument. That
            // is logged and swallowed so the original exception still reaches the caller.
            try
            {
                traceLog.Warn($"Comparison of {expected.GetType()} ({expected}) vs {actual.GetType()} ({actual}");
                traceLog.Warn($"Expected serialized:\n\t{configSerializer.Serialize(expected)}");
                traceLog.Warn($"Actual serialized:\n\t{configSerializer.Serialize(actual)}");
            }
            catch (Exception e)
            {
                traceLog.Warn("Error happenned while trying to provide details on comparison failure", e);
            }

            // A bare throw keeps the original exception and stack trace.
            throw;
        }
    }

    public ComparisonResult Compare(object expected, object actual, Action<ComparisonConfig> configAction)
    {
        try
        {
            // The deep clone keeps configAction's changes out of the shared config and the cached
            // compareLogic.
            var configClone = config.DeepClone();
            configAction(configClone);
            return new CompareLogic(configClone).Compare(expected, actual);
        }
        catch (Exception e)
        {
            Log.Error($"Comparison of {expected.GetType()} ({expected}) vs {actual.GetType()} ({actual}", e);
            throw;
        }
    }
}
