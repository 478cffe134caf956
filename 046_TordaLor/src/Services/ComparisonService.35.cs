/*
 * Compares two object graphs through CompareNetObjects using one shared configuration. The default
 * overload reuses a CompareLogic built once from it. The configurator overload deep-clones that
 * configuration on each call, so caller changes never reach the shared copy. Both overloads log
 * the failing inputs and rethrow the original exception.
 */
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
    private readonly IConfigSerializer configSerializer;
    private readonly CompareLogic compareLogic;
    /// <summary>
    /// Shared settings: doubles and decimals within 0.01 count as equal (1.0 vs 1.005 match, 1.0 vs
    /// 1.02 differ). Collection stops after 255 differences. Members marked
    /// ComparisonIgnoreAttribute and static members are skipped. The listed System.Numerics and
    /// BigInteger types go to dedicated comparers.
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
        }
    };
    
    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        // Built once, so every call to the default overload shares this comparer and
        // configuration.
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
            // Lifts the line-length limit so the full serialized objects reach the log.
            var logger = Log.WithMaxLineLength(int.MaxValue);
            try
            {
                logger.Warn($"Comparison has failed to process objects of type [{expected.GetType()}] '{expected}' and [{actual.GetType()}] '{actual}");
                logger.Warn($"Object A: {configSerializer.Serialize(expected)}");
                logger.Warn($"Object B: {configSerializer.Serialize(actual)}");
            }
            catch (Exception e)
            {
                logger.Warn($"Failed to serialize objects", e);
            }
            // Rethrows the original comparison exception, because the inner catch already
            // swallowed any serialization failure.
            throw;
        }
    }

    public ComparisonResult Compare(object expected, object actual, Action<ComparisonConfig> configurator)
    {
        try
        {
            // The clone keeps the configurator's changes local to this call, and a fresh
            // CompareLogic is built from it.
            var config = this.config.DeepClone();
            configurator(config);
            return new CompareLogic(config).Compare(expected, actual);
        }
        catch (Exception e)
        {
            Log.Error($"Comparison has failed to process objects of type [{expected.GetType()}] '{expected}' and [{actual.GetType()}] '{actual}", e);
            throw;
        }
    }
}
