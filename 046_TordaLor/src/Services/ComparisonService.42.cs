/*
 * Compares two object graphs with CompareNetObjects under one shared base config: a 0.01 tolerance
 * for double and decimal, a stop after 255 differences, and no static members or members marked
 * with ComparisonIgnoreAttribute. The listed System.Numerics types get their own value comparers.
 * The two-argument Compare reuses one CompareLogic built once; the customizable overload works on
 * a clone of the base config. Both overloads log the inputs and rethrow on failure.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using Force.DeepCloner;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private readonly IConfigSerializer configSerializer;
    private readonly CompareLogic compareLogic;
    private readonly ComparisonConfig comparisonConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type> {typeof(ComparisonIgnoreAttribute)},
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers = new List<BaseTypeComparer>
        {
            new GenericValueComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new GenericValueComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new GenericValueComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new GenericValueComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new GenericValueComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new GenericValueComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new GenericValueComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new GenericValueComparer<Plane>(RootComparerFactory.GetRootComparer()),
        }
    };
    
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();

    public ComparisonService(
        IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        // Field initializers run before the constructor body, so comparisonConfig is fully
        // populated here; this CompareLogic keeps that config for every two-argument call.
        compareLogic = new CompareLogic(comparisonConfig);
    }

    public ComparisonResult Compare(object a, object b)
    {
        try
        {
            return compareLogic.Compare(a, b);
        }
        catch (Exception)
        {
            var log = Log.WithMaxLineLength(int.MaxValue);
            // Serializing or formatting the inputs can throw too; catching that here keeps the
            // original comparison exception as the one rethrown below.
            try
            {
                log.Warn($"Ignoring complex objects comparison due to exception, types & objects - {a.GetType()}: {a} & {b.GetType()}: {b}");
                log.Warn($"Object #1: " + configSerializer.Serialize(a));
                log.Warn($"Object #2: " + configSerializer.Serialize(b));
            }
            catch (Exception logException)
            {
                log.Warn($"Failed to dump float/int list to log", logException);
            }
            
            // A bare throw keeps the original stack trace.
            throw;
        }
    }

    public ComparisonResult Compare(object a, object b, Action<ComparisonConfig> customizeComparisonConfig)
    {
        ComparisonResult result;
        try
        {
            // Cloning keeps the caller's changes off the shared config that compareLogic still
            // uses for the two-argument Compare.
            var customConfig = comparisonConfig.DeepClone();
            customizeComparisonConfig(customConfig);
        
            result = new CompareLogic(customConfig).Compare(a, b);
        }
        catch (Exception ex)
        {
            Log.Error($"Failed to compare objects of type {a.GetType()}:\n\t{a}\n\tvs {b.GetType()}:\n\t{b}", ex);
            throw;
        }

        return result;
    }
}
