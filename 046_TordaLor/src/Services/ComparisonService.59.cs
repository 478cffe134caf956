/*
 * Deep-compares two object graphs through CompareNetObjects using one shared configuration:
 * doubles and decimals within 0.01, at most 255 differences, static members skipped, members
 * marked ComparisonIgnoreAttribute ignored, and custom comparers for System.Numerics types and
 * BigInteger. The plain overload reuses a CompareLogic built once in the constructor, while the
 * configurable overload works on a deep copy of the settings. Both log the compared values when
 * comparison throws, then rethrow.
 */
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
    private readonly IConfigSerializer configSerializer;

    private readonly CompareLogic compareLogic;

    /// <summary>
    /// Field initializers run before the constructor body, so these settings are complete when the
    /// constructor builds compareLogic from them.
    /// </summary>
    private readonly ComparisonConfig ComparisonConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type>{typeof(ComparisonIgnoreAttribute)},
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01M,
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
        compareLogic = new CompareLogic(ComparisonConfig);
    }

    public ComparisonResult Compare(object obj1, object obj2)
    {
        try
        {
            return compareLogic.Compare(obj1, obj2);
        }
        catch (Exception) 
        {
            // Lifts the line-length limit to int.MaxValue, since the serialized values logged
            // below can be long.
            var log = Log.WithMaxLineLength(int.MaxValue);
            // Formatting or serializing the values can itself throw; this inner catch logs that
            // instead, so the original exception is what the bare throw below rethrows.
            try
            {
                log.Warn($"Comparison failed. Left type: {obj1.GetType()}, value: {obj1}, right type: {obj2.GetType()}, value: {obj2}");
                log.Warn($"Left value: {configSerializer.Serialize(obj1)}");
                log.Warn($"Right value: {configSerializer.Serialize(obj2)}");
            } catch (Exception innerEx)
            {
                log.Warn("Error while writing comparison errors to log", innerEx);
            }

            throw;
        }
    }

    public ComparisonResult Compare(object obj1, object obj2, Action<ComparisonConfig> configure)
    {
        try
        {
            // Deep-cloning means configure edits only this call's copy, so the shared settings
            // used by the other overload stay unchanged.
            var intermediateConfig = ComparisonConfig.DeepClone();
            configure(intermediateConfig);
            var intermediateCompareLogic = new CompareLogic(intermediateConfig);
            var result = intermediateCompareLogic.Compare(obj1, obj2);
            return result;
        }
        catch (Exception e)
        { Log.Error($"Comparison of '{obj1.GetType()}'({obj1}) and '{obj2.GetType()}'({obj2}) failed", e);
            throw;
        }
    }
}
