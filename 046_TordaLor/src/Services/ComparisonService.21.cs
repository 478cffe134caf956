/*
 * Compares two object graphs using one shared CompareNetObjects setup: doubles and decimals match
 * within 0.01, at most 255 differences are collected, members marked with the ignore attribute and
 * static members are skipped, and custom comparers handle the System.Numerics vector, matrix,
 * quaternion, plane and BigInteger types. The plain overload reuses the single CompareLogic built
 * in the constructor. The other overload deep-clones the setup, lets the caller adjust the copy,
 * and compares with a fresh CompareLogic. Both log the operands and rethrow on failure.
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
    private readonly CompareLogic globalComparer;
    private readonly ComparisonConfig globalComparerConfig;

    public ComparisonService(IConfigSerializer serializer)
    {
        configSerializer = serializer;
        globalComparerConfig = new ComparisonConfig
        {
            DoublePrecision = 0.01,
            MaxDifferences = 255,
            AttributesToIgnore = new List<Type>
            {
                typeof(ComparisonIgnoreAttribute)
            },
            CompareStaticFields = false,
            CompareStaticProperties = false,
            DecimalPrecision = 0.01m,
            CustomComparers = new List<BaseTypeComparer>
            {
                new CustomTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
                new CustomTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
                new CustomTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
                new CustomTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
                new CustomTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
                new CustomTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
                new CustomTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
                new CustomTypeComparer<Plane>(RootComparerFactory.GetRootComparer())
            }
        };
        // The config stays in a field so the overriding overload can clone it.
        globalComparer = new CompareLogic(globalComparerConfig);
    }

    public ComparisonResult Compare(object lhs, object rhs)
    {
        try
        {
            return globalComparer.Compare(lhs, rhs);
        }
        catch (Exception)
        {
            // Lifts the logger's line-length limit so serialized objects are logged in full.
            var debugLimitedLogger = Log.WithMaxLineLength(int.MaxValue);
            // The inner catch keeps a serialization failure from replacing the comparison
            // exception, which the later throw rethrows with its stack trace.
            try
            {
                debugLimitedLogger.Warn($"[{lhs.GetType()}] {lhs}. Comparing with: [{rhs.GetType()}] {rhs}");
                debugLimitedLogger.Warn("LHS object: " + configSerializer.Serialize(lhs));
                debugLimitedLogger.Warn("RHS object: " + configSerializer.Serialize(rhs));
            }
            catch (Exception inEx)
            {
                debugLimitedLogger.Warn("Failed to serialize comparison objects", inEx);
            }
            throw;
        }
    }

    public ComparisonResult Compare(object lhs, object rhs, Action<ComparisonConfig> configRedefiner)
    {
        try
        {
            // Cloning first means the caller's changes apply only to this call and never reach the
            // shared config.
            var clonedConfiguration = globalComparerConfig.DeepClone();
            configRedefiner(clonedConfiguration);
            // A fresh CompareLogic is needed because the shared one is bound to the unmodified
            // config.
            var config = new CompareLogic(clonedConfiguration);

            var diff = config.Compare(lhs, rhs);
            return diff;
        }
        catch (Exception ex)
        {
            // Logs at error level without serializing the operands, then rethrows.
            Log.Error($"[{lhs.GetType()}] {lhs}. Comparing with: [{rhs.GetType()}] {rhs}", ex);
            throw;
        }
    }
}
