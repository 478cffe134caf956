/*
 * Compares two object graphs with CompareNetObjects under one shared configuration, and logs
 * diagnostics before rethrowing when a comparison throws. The plain overload reuses a single
 * CompareLogic built in the constructor. The configurable overload deep-clones the shared
 * configuration, lets the caller change the clone, and compares with a fresh CompareLogic.
 */
using System;
using KellermanSoftware.CompareNetObjects;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using System.Collections.Generic;
using System.Numerics;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();

    private readonly IConfigSerializer configSerializer;
    private readonly CompareLogic compareLogic;

    /// <summary>
    /// Members marked ComparisonIgnoreAttribute and static members are skipped, doubles and
    /// decimals within 0.01 count as equal (1.004 and 1.01 match), and at most 255 differences are
    /// collected.
    /// </summary>
    private readonly ComparisonConfig comparisonConfig = new()
    {
        AttributesToIgnore = new List<Type>(new[] { typeof(ComparisonIgnoreAttribute) }), DoublePrecision = 0.01,
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        MaxDifferences = 255,
        CustomComparers = new List<BaseTypeComparer>(new BaseTypeComparer[]
        {
            new StructComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new StructComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new StructComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new StructComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new StructComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new StructComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new StructComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new StructComparer<Plane>(RootComparerFactory.GetRootComparer()),
        }),
    };

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        compareLogic = new CompareLogic(comparisonConfig);
    }

    public ComparisonResult Compare(object first, object second)
    {
        try
        {
            return compareLogic.Compare(first,second);
        }
        catch (Exception)
        {
            // The line length limit is set to int.MaxValue so long serialized objects are not cut
            // short.
            var warnLog = Log.WithMaxLineLength(int.MaxValue);
            // ToString or serialization of either object may throw too, so that error is logged
            // instead, and the comparison exception still propagates.
            try
            {
                warnLog.Warn($"Failed to compare objects of type {first.GetType()} [{first}] and {second.GetType()} [{second}");
                warnLog.Warn("First object: " + configSerializer.Serialize(first));
                warnLog.Warn("Second object: " + configSerializer.Serialize(second));
            }
            catch (Exception e)
            {
                warnLog.Warn("Failed to compare objects, error occured in logging", e);
            }

            // A bare throw keeps the original stack trace.
            throw;
        }
    }
    public ComparisonResult Compare(object first, object second, Action<ComparisonConfig> configure)
    {
        try
        {
            // Cloning keeps the caller's changes out of the shared configuration used by
            // compareLogic.
            var config = comparisonConfig.DeepClone();
            configure(config);
            return new CompareLogic(config).Compare(first,second);
        }
        catch (Exception e)
        {
            Log.Error($"Failed to compare objects of type {first.GetType()} [{first}] and {second.GetType()} [{second}", e);
            throw;
        }
    }
}
