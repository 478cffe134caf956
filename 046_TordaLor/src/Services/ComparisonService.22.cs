/*
 * Wraps a CompareNetObjects comparison with shared defaults: doubles and decimals match within
 * 0.01, at most 255 differences are collected, members marked with ComparisonIgnoreAttribute and
 * static members are skipped, and System.Numerics types get generic comparers. The two-argument
 * Compare reuses one CompareLogic built once in the constructor. The three-argument Compare
 * applies caller changes to a copy of the defaults and builds a new CompareLogic for that call.
 * Both overloads log a failure and rethrow it.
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
    private readonly CompareLogic defaultCompareLogic;
    /// <summary>
    /// Only ever read: the default logic wraps this object, and the custom overload edits a deep
    /// copy of it.
    /// </summary>
    private readonly ComparisonConfig defaultConfig = new ComparisonConfig
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type> { typeof(ComparisonIgnoreAttribute) },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers = new List<BaseTypeComparer>
        {
            new GenericTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new GenericTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new GenericTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new GenericTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new GenericTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new GenericTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new GenericTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new GenericTypeComparer<Plane>(RootComparerFactory.GetRootComparer()),
        }
    };

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        this.defaultCompareLogic = new CompareLogic(this.defaultConfig);
    }
    
    public ComparisonResult Compare(object expected, object actual)
    {
        try
        {
            return defaultCompareLogic.Compare(expected, actual);
        }
        catch (Exception)
        {
            var log = Log.WithMaxLineLength(int.MaxValue);
            // Logging is guarded because GetType on a null argument, or a serializer error, would
            // otherwise replace the comparison exception. The bare throw below then rethrows the
            // original with its stack trace.
            try
            {
                log.Warn($"Comparison failed for {expected.GetType()} {expected} and {actual.GetType()} {actual}");
                log.Warn("Expected: " + configSerializer.Serialize(expected));
                log.Warn("Actual: " + configSerializer.Serialize(actual));
            }
            catch (Exception e)
            {
                log.Warn("Failed to dump into log", e);
            }

            throw;
        }
    }

    public ComparisonResult Compare(object expected, object actual, Action<ComparisonConfig> customConfigBuilder)
    {
        ComparisonResult actualResult;
        try
        {
            // The deep copy keeps the builder's edits, including changes to the ignore and
            // comparer lists, out of defaultConfig and so out of defaultCompareLogic.
            var changedConfig = defaultConfig.DeepClone();
            customConfigBuilder(changedConfig);
            var localComparisonLogic = new CompareLogic(changedConfig);
            actualResult = localComparisonLogic.Compare(expected, actual);
        }
        catch (Exception e)
        {
            Log.Error($"Comparison failed for {expected.GetType()} {expected} and {actual.GetType()} {actual}", e);
            throw;
        }

        return actualResult;
    }
}
