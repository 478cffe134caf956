/*
 * Runs deep object comparisons through CompareNetObjects with one shared configuration. Under that
 * configuration doubles and decimals match within 0.01, members marked with
 * ComparisonIgnoreAttribute and static members are skipped, and System.Numerics types are
 * registered with EquatableTypeComparer. The two-argument Compare reuses a CompareLogic built once
 * in the constructor. The overload with a config action works on a deep clone, so a caller's
 * changes stay local to that call. Both overloads log a failure and rethrow it.
 */
using System.Numerics;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using System;
using System.Collections.Generic;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
    private readonly IConfigSerializer configSerializer;

    /// <summary>
    /// With a tolerance of 0.01, the values 1.004 and 1.012 differ by 0.008 and count as equal.
    /// MaxDifferences sets how many differences are collected, here 255.
    /// </summary>
    private readonly ComparisonConfig comparisonConfig = new()
    {
        DoublePrecision = 0.01d,
        AttributesToIgnore = new List<Type> {typeof(ComparisonIgnoreAttribute)},
        CompareStaticProperties = false,
        CompareStaticFields = false,
        DecimalPrecision = 0.01m,
        MaxDifferences = byte.MaxValue,
        CustomComparers = new List<BaseTypeComparer>
        {
            new EquatableTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new EquatableTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new EquatableTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new EquatableTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new EquatableTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new EquatableTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new EquatableTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new EquatableTypeComparer<Plane>(RootComparerFactory.GetRootComparer()),
        }
    };

    private readonly CompareLogic logic;

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        // This instance stays bound to comparisonConfig and is shared by every two-argument
        // Compare call.
        logic = new CompareLogic(comparisonConfig);
    }

    public ComparisonResult Compare(object actual, object expected)
    {
        try
        {
            return logic.Compare(actual, expected);
        }
        catch (Exception)
        {
            // The logging sits in its own try, so a failure in ToString or Serialize cannot
            // replace the comparison exception that is rethrown below.
            try
            {
                Log.WithMaxLineLength(maxLineLength: int.MaxValue).Warn(
                    $"[CompareService] Failed to compare {actual.GetType()}:{actual} vs {expected.GetType()}:{expected}"
                );
                Log.WithMaxLineLength(int.MaxValue).Warn($"[CompareService] Actual: {configSerializer.Serialize(actual)}");
                Log.WithMaxLineLength(int.MaxValue).Warn($"[CompareService] Expected: {configSerializer.Serialize(expected)}");
            }
            catch (Exception e)
            {
                Log.WithMaxLineLength(int.MaxValue).Warn("[CompareService] Failed to serialize", e);
            }

            throw;
        }
    }

    public ComparisonResult Compare(object actual, object expected, Action<ComparisonConfig> modifyConfigurationAction)
    {
        try
        {
            // Cloning keeps modifyConfigurationAction from changing the shared config that logic
            // also uses.
            var comparisonConfigClone = comparisonConfig.DeepClone();
            modifyConfigurationAction(comparisonConfigClone);

            var comparer = new CompareLogic(comparisonConfigClone);
            return comparer.Compare(actual, expected);
        }
        catch (Exception ex)
        {
            // This overload logs once at error level and does not serialize the operands.
            Log.Error($"[CompareService] Failed to compare {actual.GetType()}:{actual} vs {expected.GetType()}:{expected}", ex);
            throw;
        }
    }
}
