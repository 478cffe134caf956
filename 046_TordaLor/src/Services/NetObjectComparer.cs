/*
 * Compares two object graphs under a shared comparison config and returns the library's result,
 * which holds the differences found. The config is built once, and the plain overload reuses the
 * CompareLogic made from it. The overload that takes a configurator deep-clones the config first,
 * so its per-call changes never reach the shared one. On failure both overloads log the operands
 * and rethrow the original exception.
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

internal sealed class NetObjectComparer : IComparisonService
{
    private static readonly IFluentLog Log = typeof(NetObjectComparer).PrepareLogger();

    private readonly IConfigSerializer serializer;

    private readonly CompareLogic compareLogic;

    /// <summary>
    /// Doubles and decimals within 0.01 of each other count as equal, members marked
    /// ComparisonIgnoreAttribute are skipped, and comparison stops once 255 differences are found.
    /// </summary>
    private readonly ComparisonConfig comparisonConfig = new()
    {
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type> { typeof(ComparisonIgnoreAttribute) },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DoublePrecision = 0.01,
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

    public NetObjectComparer(IConfigSerializer serializer)
    {
        this.serializer = serializer;
        // Field initializers run before the constructor body, so this CompareLogic gets the
        // finished config.
        compareLogic = new CompareLogic(comparisonConfig);
    }
    
    public ComparisonResult Compare(object x, object y)
    {
        try
        {
            return compareLogic.Compare(x, y);
        }
        catch (Exception)
        {
            var extendedLogger = Log.WithMaxLineLength(int.MaxValue);
            // Nested so that an exception from formatting or serializing the operands is only
            // logged and cannot replace the comparison failure rethrown below.
            try
            {
                extendedLogger.Warn($"Can't compare object [{x.GetType()}]: {x} against [{y.GetType()}]: {y}");
                extendedLogger.Warn("Left operand JSON: " + serializer.Serialize(x));
                extendedLogger.Warn("Right operand JSON: " + serializer.Serialize(y));
            }
            catch (Exception ex)
            {
                extendedLogger.Warn("Failed to log details", ex);
            }

            throw;
        }
    }

    public ComparisonResult Compare(object x, object y, Action<ComparisonConfig> configConfigurator)
    {
        try
        {
            // Cloning keeps the configurator's edits out of comparisonConfig, which compareLogic
            // keeps using.
            var clonedConfig = comparisonConfig.DeepClone();
            configConfigurator(clonedConfig);
            return new CompareLogic(clonedConfig).Compare(x, y);
        }
        catch (Exception e)
        {
            Log.Error($"Can't compare object [{x.GetType()}]: {x} against [{y.GetType()}]: {y}", e);
            // A bare throw keeps the original exception and its stack trace.
            throw;
        }
    }
}
