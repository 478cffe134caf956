/*
 * Compares two object graphs with CompareNetObjects, using one shared configuration that is built
 * once in the constructor. The plain overload reuses a single CompareLogic. When a comparison
 * throws, it logs both objects and their serialized form, then rethrows. The configurable overload
 * deep-clones the shared configuration and lets the caller adjust the copy. It then builds a fresh
 * CompareLogic for that call only, so the shared settings stay unchanged.
 */
using System;
using System.Collections.Generic;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ObjectComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ObjectComparisonService).PrepareLogger();

    private readonly IConfigSerializer serializer;
    private readonly CompareLogic compareLogic;

    /// <summary>
    /// Kept alongside compareLogic so that the configurable overload can clone the same baseline
    /// settings.
    /// </summary>
    private readonly ComparisonConfig config;

    public ObjectComparisonService(IConfigSerializer serializer)
    {
        this.serializer = serializer;
        // Doubles and decimals within 0.01 of each other count as equal. Members marked
        // ComparisonIgnoreAttribute and static members are skipped, and at most 255 differences
        // are reported.
        config = new ComparisonConfig
        {       
            DoublePrecision = 0.01,
            MaxDifferences = 255,
            AttributesToIgnore = {typeof(ComparisonIgnoreAttribute)},
            CompareStaticFields = false,
            CompareStaticProperties = false,
            DecimalPrecision = 0.01m,
            CustomComparers = new List<BaseTypeComparer>
            {
                new EqualityTypeComparer<System.Numerics.Vector2>(RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<System.Numerics.Vector3>(RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<System.Numerics.Matrix3x2>(RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<System.Numerics.Matrix4x4>(RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<System.Numerics.Vector4>(RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<System.Numerics.BigInteger>(RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<System.Numerics.Quaternion>(RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<System.Numerics.Plane>(RootComparerFactory.GetRootComparer()),
            }
        };
        compareLogic = new CompareLogic(config);
    }

    public ComparisonResult Compare(object left, object right)
    {
        try
        {
            return compareLogic.Compare(left, right);
        }
        catch (Exception)
        {
            // Lifts the line-length limit for these warnings, since serialized objects can be
            // long.
            var attemptedLogger = Log.WithMaxLineLength(int.MaxValue);
            try
            {
                attemptedLogger.Warn($"Failed to compare objects of type {left.GetType()} '{left}' and {right.GetType()} '{right}");
                attemptedLogger.Warn($"Left: {serializer.Serialize(left)}");
                attemptedLogger.Warn($"Right: {serializer.Serialize(right)}");
            }
            catch (Exception inner)
            {
                // Any failure while describing the objects, such as a null argument making GetType
                // throw, is logged here so it does not replace the original exception.
                attemptedLogger.Warn("FAILED", inner);
            }
            // A bare throw rethrows the original comparison exception with its stack trace.
            throw;
        }
    }
    
    public ComparisonResult Compare(object left, object right, Action<ComparisonConfig> configurator)
    {
        try
        {
            // Cloning stops the configurator from altering the shared config that the other
            // overload uses.
            var config = this.config.DeepClone();
            configurator(config);
            var compareLogic = new CompareLogic(config);
            var result =  compareLogic.Compare(left, right);
            return result;
        }
        catch (Exception ex)
        {
            Log.Error($"Failed to compare objects of type {left.GetType()} '{left}' and {right.GetType()} '{right}", ex);
            throw;
        }
    }
}
