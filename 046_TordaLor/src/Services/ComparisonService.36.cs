/*
 * Compares two object graphs with the Compare-NET-Objects library under one shared tolerance
 * configuration and returns the library's ComparisonResult. One CompareLogic built in the
 * constructor serves plain comparisons. The overload that takes a callback clones that
 * configuration on each call so callers can adjust it. Failures are logged, with the operands
 * serialized where possible, and then rethrown.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using Microsoft.Extensions.Logging;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
    private readonly IConfigSerializer configSerializer;
    private readonly CompareLogic compareLogic;
    /// <summary>
    /// Both Compare overloads use this configuration: doubles and decimals within 0.01 count as
    /// equal (1.004 and 1.0 match), members marked ComparisonIgnoreAttribute are skipped, and at
    /// most 255 differences are collected.
    /// </summary>
    private readonly ComparisonConfig composerComparisonConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type> {typeof(ComparisonIgnoreAttribute)},
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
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

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        compareLogic = new CompareLogic(composerComparisonConfig);
    }

    public ComparisonResult Compare(object a, object b)
    {
        try
        {
            return compareLogic.Compare(a, b);
        }
        catch (Exception)
        {
            // The unlimited line length keeps long serialized objects in these warnings from being
            // cut.
            var log = Log.WithMaxLineLength(int.MaxValue);
            // Logging sits in its own try so a failure while serializing cannot replace the
            // comparison exception, which the bare throw below rethrows with its stack intact.
            try
            {
                log.Warn($"Failed to serialize object [{a.GetType()}] {a} or [{b.GetType()}] {b}");
                log.Warn("Left object serialized: " + configSerializer.Serialize(a));
                log.Warn("Right object serialized: " + configSerializer.Serialize(b));
            }
            catch (Exception e)
            {
                log.Warn("Failed to serialize object for comparison", e);
            }

            throw;
        }
    }

    public ComparisonResult Compare(object a, object b, Action<ComparisonConfig> evaluateConfig)
    {
        ComparisonResult result;
        try
        {
            // Cloned on each call so the callback's edits never reach the shared configuration
            // used by the first overload.
            var comparisonConfig = composerComparisonConfig.DeepClone();
            evaluateConfig(comparisonConfig);
            var compareLogic = new CompareLogic(comparisonConfig);
            result = compareLogic.Compare(a, b);
        }
        catch (Exception e)
        {
            Log.Error($"Failed to serialize object [{a.GetType()}] {a} or [{b.GetType()}] {b}", e);
            throw;
        }

        return result;
    }
}
