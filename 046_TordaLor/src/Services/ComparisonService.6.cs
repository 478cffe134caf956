/*
 * Compares two object graphs with CompareNetObjects using one shared configuration. Under it,
 * doubles and decimals match within 0.01, and at most 255 differences are collected. Static
 * members and members marked ComparisonIgnoreAttribute are skipped, and the listed vector, matrix
 * and BigInteger types go to ExactTypeComparer instances. The two-argument Compare reuses one
 * CompareLogic built in the constructor. The callback overload works on a deep-cloned config, so
 * per-call tweaks never reach the shared one. On failure, both overloads log the operands and
 * rethrow the original exception.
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

    /// <summary>
    /// Field initializers run before the constructor body, so the CompareLogic created there
    /// receives this fully populated config.
    /// </summary>
    private readonly ComparisonConfig config = new()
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
            new ExactTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Plane>(RootComparerFactory.GetRootComparer()),
        }
    };

    private readonly CompareLogic compareLogic;

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        compareLogic = new CompareLogic(config);
    }

    public ComparisonResult Compare(object left, object right)
    {
        try
        {
            return compareLogic.Compare(left, right);
        }
        catch (Exception)
        {
            // An unbounded line length keeps long serialized operands from being shortened in the
            // log.
            var fixedLogger = Log.WithMaxLineLength(int.MaxValue);
            // This has its own try, so a failure while describing or serializing the operands is
            // logged and the comparison exception is still rethrown.
            try
            {
                // A null operand makes GetType throw here, and the inner catch absorbs that.
                fixedLogger.Warn($"Failed to compare Left object of type {left.GetType()}:{left} / Right object of type {right.GetType()} {right}");

                fixedLogger.Warn($"Left: {configSerializer.Serialize(left)}");
                fixedLogger.Warn($"Right: {configSerializer.Serialize(right)}");
            }
            catch (Exception serializeException)
            {
                fixedLogger.Warn("Failed to serialize object", serializeException);
            }

            // A bare throw keeps the original exception and its stack trace.
            throw;
        }
    }

    public ComparisonResult Compare(object left, object right, Action<ComparisonConfig> configure)
    {
        ComparisonResult compareNetObjects;
        try
        {
            // The deep copy confines the callback's changes to this call, leaving the shared
            // config and cached compareLogic untouched.
            var comparisonConfig = config.DeepClone();
            configure(comparisonConfig);

            // A fresh CompareLogic is needed because the cached one is bound to the shared config.
            compareNetObjects = new CompareLogic(comparisonConfig).Compare(left, right);
        }
        catch (Exception ex)
        {
            Log.Error($"Failed to compare Left object of type {left.GetType()}:{left} / Right object of type {right.GetType()} {right}",
                ex);
            throw;
        }

        return compareNetObjects;
    }
}
