/*
 * Deep-compares two object graphs with CompareNetObjects using one shared config: doubles and
 * decimals match within 0.01, up to 255 differences are collected, statics and members marked
 * ComparisonIgnoreAttribute are skipped, and System.Numerics structs are compared as values. The
 * two-argument overload reuses the single CompareLogic built in the constructor. The overload with
 * a callback deep-clones the shared config first, so changes made per call stay out of it. Both
 * overloads log the inputs when comparison throws, then rethrow.
 */
using System;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using System.Numerics;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService {
    private readonly IConfigSerializer configSerializer;
    private readonly CompareLogic compareLogic;
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
    /// <summary>
    /// Field initializers run before the constructor body, so this config is complete when the
    /// constructor hands it to CompareLogic. With a tolerance of 0.01, 1.004 and 1.0 compare equal,
    /// but 1.02 and 1.0 do not.
    /// </summary>
    private readonly ComparisonConfig comparisonConfig = new ComparisonConfig {
        DoublePrecision = 1e-2,
        MaxDifferences = 255,
        AttributesToIgnore =
            new System.Collections.Generic.List<Type> {
                typeof(ComparisonIgnoreAttribute)
            },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        CustomComparers = new System.Collections.Generic.List<BaseTypeComparer> {
            new ValueTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new ValueTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new ValueTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new ValueTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new ValueTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new ValueTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new ValueTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new ValueTypeComparer<Plane>(RootComparerFactory.GetRootComparer()),
        },
        DecimalPrecision = 0.01m
    };

    public ComparisonService(IConfigSerializer configSerializer) {
        this.configSerializer = configSerializer;
        compareLogic = new CompareLogic(comparisonConfig);
    }

    public ComparisonResult Compare(object? first, object? second) {
        try {
            return compareLogic.Compare(first, second);
        } catch (Exception) {
            // The line length is lifted to int.MaxValue so that long serialized dumps below are
            // written whole.
            var log = Log.WithMaxLineLength(int.MaxValue);
            try {
                log.Warn($"Failed to compare {first!.GetType()} with {second!.GetType()}; provided: {first}; expected: {second}");
                log.Warn("Provided value: " + configSerializer.Serialize(first));
                log.Warn("Expected value: " + configSerializer.Serialize(second));
            } catch (Exception e) {
                log.Warn("Failed to serialize both objects", e);
            }
            // The bare throw passes on the original comparison exception, not any diagnostic
            // error.
            throw;
        }
    }

    public ComparisonResult? Compare(object? first, object? second, Action<ComparisonConfig> configure) {
        try {
            // The callback gets a deep copy, so the shared config stays unchanged for later calls.
            var config = comparisonConfig.DeepClone();
            configure(config);
            return new CompareLogic(config).Compare(first, second);
        } catch (Exception e) {
            Log.Error($"Failed to compare two object; Provided object {first?.GetType()}:{first}; Expected object {second?.GetType()}:{second}", e);
            throw;
        }
    }
}
