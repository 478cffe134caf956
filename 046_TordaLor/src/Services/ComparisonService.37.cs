/*
 * Runs deep object-graph comparisons with one shared setup: doubles and decimals within 0.01 count
 * as equal, and at most 255 differences are collected. Members marked with
 * ComparisonIgnoreAttribute and static members are skipped, and numeric vector, matrix, plane,
 * quaternion and big-integer types are compared by their own equality. The two-argument overload
 * reuses one comparer built in the constructor. The overload with a callback deep-clones the
 * shared config, lets the caller change the copy and builds a fresh comparer for it. On failure
 * both overloads log the inputs and rethrow the original exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Numerics;
using DynamicData;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private readonly IConfigSerializer configSerializer;
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();

    private readonly CompareLogic compareLogic;
    /// <summary>
    /// Example: 1.004 and 1.011 differ by 0.007, which is under the 0.01 precision, so they are not
    /// reported as a difference.
    /// </summary>
    private readonly ComparisonConfig comparisonConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type>(){typeof(ComparisonIgnoreAttribute)},
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers = new List<BaseTypeComparer>
        {
            new EqualityTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()), 
            new EqualityTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()), 
            new EqualityTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()), 
            new EqualityTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()), 
            new EqualityTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()), 
            new EqualityTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()), 
            new EqualityTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()), 
            new EqualityTypeComparer<Plane>(RootComparerFactory.GetRootComparer()), 
        }
    };

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        compareLogic = new CompareLogic(comparisonConfig);
    }

    public ComparisonResult Compare(object left, object right)
    {
        try
        {
            return compareLogic.Compare(left, right);
        }
        catch (Exception)
        {
            // Lifting the line-length limit keeps the full serialized objects from being cut short
            // in the log.
            var log = Log.WithMaxLineLength(int.MaxValue);
            // Logging gets its own try so that a failure in ToString or in serialization is only
            // logged, and the comparison exception still propagates.
            try
            {
                log.Warn($"Failed to process due to an exception, leftType: {left.GetType()}, left: {left} , rightType: {right.GetType()} , right: {right}");
                log.Warn("Left:\n" + configSerializer.Serialize(left));
                log.Warn("Right:\n" + configSerializer.Serialize(right));
            }
            catch (Exception e)
            {
                log.Warn("Failed to log serializer exception", e);
            }
            throw;
        }
    }

    public ComparisonResult Compare(object left, object right, Action<ComparisonConfig> configure)
    {
        ComparisonResult result;
        ComparisonConfig localConfig;
        try
        {
            // The clone keeps the caller's changes out of comparisonConfig, which the shared
            // compareLogic was built from.
            localConfig = comparisonConfig.DeepClone();
            configure(localConfig);
            var localLogic = new CompareLogic(localConfig);
            result = localLogic.Compare(left, right);
        }
        catch (Exception e)
        {
            Log.Error($"Failed to process due to an exception, leftType: {left.GetType()}, left: {left} , rightType: {right.GetType()} , right: {right}", e);
            throw;
        }
        return result;
    }
}
