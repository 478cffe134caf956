/*
 * Deep-compares two objects with CompareNetObjects under one root configuration: a 0.01 tolerance
 * for doubles and decimals, at most 255 differences, static members skipped, members marked with
 * the ignore attribute skipped, and custom comparers for System.Numerics vector, matrix,
 * quaternion and plane types and BigInteger. The two-argument overload reuses a CompareLogic built
 * once in the constructor. The three-argument overload applies the caller's overrides to a private
 * copy and builds a fresh CompareLogic for each call. Both overloads log the failure and rethrow.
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

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();

    private readonly IConfigSerializer configSerializer;
    private readonly CompareLogic compareLogic;
    /// <summary>
    /// This config holds lists, so the override path needs a deep clone; a shallow copy would share
    /// those lists with this instance and let overrides reach it.
    /// </summary>
    private readonly ComparisonConfig rootConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type>
        {
            typeof(ComparisonIgnoreAttribute),
        },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers = new List<BaseTypeComparer>
        {
            new TypeSpecificComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new TypeSpecificComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new TypeSpecificComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new TypeSpecificComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new TypeSpecificComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new TypeSpecificComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new TypeSpecificComparer<System.Numerics.Quaternion>(RootComparerFactory.GetRootComparer()),
            new TypeSpecificComparer<System.Numerics.Plane>(RootComparerFactory.GetRootComparer()),
        },
    };

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        compareLogic = new CompareLogic(rootConfig);
    }

    public ComparisonResult Compare(object lhs, object rhs)
    {
        try
        {
            return compareLogic.Compare(lhs, rhs);
        }
        catch (Exception ex)
        {
            // The line length is uncapped so the serialized operands below are logged in full.
            var logStr = Log.WithMaxLineLength(int.MaxValue);
            // Nested try: if formatting or serializing the operands fails, that error is logged
            // and the original exception is still rethrown.
            try
            {
                logStr.Warn($"Failed to perform comparison for {lhs.GetType()}:{lhs} and {rhs.GetType()}:{rhs}");
                logStr.Warn($"Clone(rhs) = {configSerializer.Serialize(rhs)}");
                logStr.Warn($"Clone(lhs) = {configSerializer.Serialize(lhs)}");
            }
            catch (Exception logError)
            {
                logStr.Warn("Failed to log error details", logError);
            }

            // A bare throw keeps the original exception and its stack trace.
            throw;
        }
    }

    public ComparisonResult Compare(object lhs, object rhs, Action<ComparisonConfig> overrideConfig)
    {
        try
        {
            // Cloning confines the overrides to this call; rootConfig stays unchanged for
            // compareLogic and for later calls.
            var customConfig = rootConfig.DeepClone();
            overrideConfig(customConfig);
            var customLogic = new CompareLogic(customConfig);
            return customLogic.Compare(lhs, rhs);
        }
        catch (Exception ex)
        {
            Log.Error($"Failed to perform comparison for {lhs.GetType()}:{lhs} and {rhs.GetType()}:{rhs}", ex);
            throw;
        }
    }
}
