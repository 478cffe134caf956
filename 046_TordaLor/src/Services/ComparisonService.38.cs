/*
 * Runs deep object comparisons with CompareNetObjects under one shared configuration: numbers
 * compare within 0.01, up to 255 differences are collected, static members and members marked with
 * ComparisonIgnoreAttribute are skipped, and custom comparers are registered for vector, matrix,
 * quaternion, plane and BigInteger types. The two-argument Compare reuses one CompareLogic built
 * in the constructor, while the overload with a configure callback works on a copy of the
 * configuration. Both overloads log the failing inputs and rethrow the exception.
 */
using System;
using Force.DeepCloner;
using JetBrains.Annotations;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Modularity;
using PropertyBinder;
using System.Collections.Generic;
using System.Numerics;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
    private readonly IConfigSerializer configSerializer;

    private readonly CompareLogic compareLogic;

    private readonly ComparisonConfig comparisonConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type> { typeof(ComparisonIgnoreAttribute) },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01M,
        CustomComparers = new List<BaseTypeComparer>
        {
            new ExactTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Plane>(RootComparerFactory.GetRootComparer())
        }
    };

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        // Built once from the shared configuration, so later changes to comparisonConfig would
        // alter every two-argument comparison.
        compareLogic = new CompareLogic(comparisonConfig);
    }


    public ComparisonResult Compare(object first, object second)
    {
        try
        {
            return compareLogic.Compare(first, second);
        }
        catch (Exception e)
        {
            var log = Log.WithMaxLineLength(int.MaxValue);
            // A nested try means a failure while describing or serializing either object is only
            // logged, and the original exception is still rethrown below.
            try
            {
                log.Warn($"Failed to compare objects, type2: {first.GetType()}, {first}, type1: {second.GetType()}, {second}");
                log.Warn($"Object 1 dump: " + configSerializer.Serialize(first));
                log.Warn($"Object 2 dump: " + configSerializer.Serialize(second));
            }
            catch (Exception se)
            {
                log.Warn($"Failed to dump objects to string", se);
            }

            throw;
        }
    }

    public ComparisonResult Compare(object first, object second, Action<ComparisonConfig> configure)
    {
        ComparisonResult result = default;
        try
        {
            // A deep copy lets the caller's changes apply to this call only and leaves the shared
            // configuration intact.
            var cloned = comparisonConfig.DeepClone();
            configure(cloned);
            result = new CompareLogic(cloned).Compare(first, second);
        }
        catch (Exception e)
        {
            Log.Error($"Failed to compare objects, type2: {first.GetType()}, {first}, type1: {second.GetType()}, {second}", e);
            throw;
        }

        return result;
    }
}
