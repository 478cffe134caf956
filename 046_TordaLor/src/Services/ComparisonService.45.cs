/*
 * Deep-compares two object graphs with the CompareNetObjects library under one shared
 * configuration, and writes diagnostics to the log when a comparison throws. The two-argument
 * Compare reuses the single CompareLogic built in the constructor. The overload that takes a
 * callback deep-clones the shared config, lets the caller change the clone, and builds a fresh
 * CompareLogic from it, so the caller's changes never reach the shared instance.
 */
using System;
using System.Numerics;
using TordaLor.Scaffolding;
using TordaLor.Logging;
using CompareLogic = KellermanSoftware.CompareNetObjects.CompareLogic;
using ComparisonConfig = KellermanSoftware.CompareNetObjects.ComparisonConfig;
using ComparisonResult = KellermanSoftware.CompareNetObjects.ComparisonResult;
using RootComparerFactory = KellermanSoftware.CompareNetObjects.RootComparerFactory;
using Force.DeepCloner;
using TordaLor.Modularity;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
    
    private readonly IConfigSerializer configSerializer;
    private readonly CompareLogic compareLogic;
    /// <summary>
    /// Shared baseline: double and decimal values within 0.01 of each other count as equal, and at
    /// most 255 differences are collected. Members marked with ComparisonIgnoreAttribute are
    /// skipped, as are static fields and properties. The listed System.Numerics types are handled
    /// by ExactTypeComparer.
    /// </summary>
    private readonly ComparisonConfig comparisonConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new System.Collections.Generic.List<Type> {typeof(ComparisonIgnoreAttribute)},
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = new decimal(0.01),
        CustomComparers = new System.Collections.Generic.List<KellermanSoftware.CompareNetObjects.TypeComparers.BaseTypeComparer>
        {
            new ExactTypeComparer<System.Numerics.Vector2>(RootComparerFactory.GetRootComparer()), 
            new ExactTypeComparer<System.Numerics.Vector3>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Vector4>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.BigInteger>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Quaternion>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Plane>(RootComparerFactory.GetRootComparer()),
        }
    };

    public ComparisonService(
        IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        compareLogic = new CompareLogic(comparisonConfig);
    }

    public ComparisonResult Compare(object expected, object current)
    {
        try
        {
            return compareLogic.Compare(expected, current);
        }
        catch (Exception)
        {
            // The dump has its own try block so that a failing serializer or ToString cannot
            // replace the original comparison exception, which the bare throw rethrows with its
            // stack trace intact.
            var log = Log.WithMaxLineLength(int.MaxValue);
            try
            {
                // A null expected or current throws here on GetType, and the inner catch then logs
                // that failure instead.
                log.Warn($"Failed to compare object {expected.GetType()}:{expected} to object {current.GetType()}:{current}");
                log.Warn($"Expected:\n{configSerializer.Serialize(expected)}");
                log.Warn($"Current:\n{configSerializer.Serialize(current)}");
            }
            catch (Exception ex)
            {
                log.Warn("Failed to dump objects for debug", ex);
            }
            
            throw;
        }
    }

    public ComparisonResult Compare(object expected, object current, Action<ComparisonConfig> configure)
    {
        // Cloning keeps the callback's edits local to this call, and configure runs inside the try
        // so its exceptions are logged and rethrown as well.
        var localConfiguration = comparisonConfig.DeepClone();
        ComparisonResult comparationResult;
        try
        {
            configure(localConfiguration);
            comparationResult = new CompareLogic(localConfiguration).Compare(expected, current);
        }
        catch (Exception e)
        {
            Log.Error($"Failed to compare object {expected.GetType()}:{expected} to object {current.GetType()}:{current}", e);
            throw;
        }

        return comparationResult;
    }
}
