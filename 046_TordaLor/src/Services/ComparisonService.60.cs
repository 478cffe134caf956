/*
 * Compares two object graphs with the CompareNetObjects library under one shared configuration.
 * Numbers match within 0.01, at most 255 differences are collected, members marked
 * ComparisonIgnoreAttribute and static members are skipped, and the listed numeric value types go
 * through ObjectEqualityComparer. The plain overload reuses one CompareLogic built in the
 * constructor. The other overload applies caller edits to a copy of the configuration. Both log
 * the inputs on failure and rethrow.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using log4net.Repository;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using ReactiveUI;
using Vector2 = System.Numerics.Vector2;
using Vector4 = System.Numerics.Vector4;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private readonly IConfigSerializer configSerializer;
    private readonly CompareLogic compareLogic;
    /// <summary>
    /// Base settings for every comparison, read by the constructor and cloned by the configurable
    /// overload.
    /// </summary>
    private readonly ComparisonConfig comparisonConfig = new ComparisonConfig
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type> { typeof(ComparisonIgnoreAttribute) },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01M,
        CustomComparers = new List<BaseTypeComparer>
        {
            new ObjectEqualityComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new ObjectEqualityComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new ObjectEqualityComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new ObjectEqualityComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new ObjectEqualityComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new ObjectEqualityComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new ObjectEqualityComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new ObjectEqualityComparer<Plane>(RootComparerFactory.GetRootComparer()),
        }
    };

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        compareLogic = new(comparisonConfig);
    }

    public ComparisonResult Compare(object expected, object actual)
    {
        try
        {
            return compareLogic.Compare(expected, actual);
        }
        catch (Exception e)
        {
            // Removes the line length cap so long serialized objects are logged whole.
            var logger = Log.WithMaxLineLength(int.MaxValue);
            // Formatting or serializing the objects can throw too; this inner catch stops that
            // from hiding the comparison failure.
            try
            {
                logger.Warn($"Comparison failed for {expected.GetType()}: {expected} and {actual.GetType()}: {actual}");
                logger.Warn("Source object:" + configSerializer.Serialize(expected));
                logger.Warn("Target object:" + configSerializer.Serialize(actual));
            }
            catch (Exception ex)
            {
                logger.Warn("Failed to write to log", ex);
            }
            // Rethrows the original comparison exception with its stack trace, after logging
            // succeeded or failed.
            throw;
        }
    }
        
    public ComparisonResult Compare(object expected, object actual, Action<ComparisonConfig> configAction)
    {
        try
        {
            // Deep clone, so configAction changes only this call's settings and the shared
            // comparisonConfig stays the same for later calls.
            var config = comparisonConfig.DeepClone();
            configAction(config);

            var compareLogic = new CompareLogic(config);
            return compareLogic.Compare(expected, actual);
        }
        catch (Exception e)
        {
            // Logs only the ToString forms of the objects, not their serialized content.
            Log.Error($"Comparison failed for {expected.GetType()}: {expected} and {actual.GetType()}: {actual}", e);
            throw;
        }
    }

    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
}

public interface IComparisonService
{
    ComparisonResult Compare(object expected, object actual);
        
    ComparisonResult Compare(object expected, object actual, Action<ComparisonConfig> configAction);
}
