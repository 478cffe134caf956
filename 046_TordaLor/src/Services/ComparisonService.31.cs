/*
 * Compares two object graphs with CompareNetObjects and returns the result, rethrowing any
 * comparison failure after logging it. One shared CompareLogic, built once from the default
 * configuration, serves plain comparisons. Tuned comparisons work on a deep copy of that
 * configuration instead. When a plain comparison fails, both objects are logged with their types,
 * text and serialized forms to aid diagnosis.
 */
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using log4net;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();

    private readonly IConfigSerializer configSerializer;

    /// <summary>
    /// Members marked with ComparisonIgnoreAttribute and all static members are skipped. The listed
    /// System.Numerics types are compared through their own equality rather than field by field.
    /// Doubles and decimals may differ by up to 0.01 and still count as equal. Collection stops
    /// after 255 differences.
    /// </summary>
    private readonly ComparisonConfig defaultConfig =
        new()
        {
            AttributesToIgnore = new List<Type> { typeof(ComparisonIgnoreAttribute) },
            CompareStaticFields = false,
            CompareStaticProperties = false,
            CustomComparers = new List<BaseTypeComparer>
            {
                new EqualityTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<Plane>(RootComparerFactory.GetRootComparer())
            },
            DoublePrecision = 0.01,
            DecimalPrecision = 0.01m,
            MaxDifferences = 255
        };

    private readonly CompareLogic compareLogic;

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        // This single instance is reused by every call to the two-argument Compare.
        compareLogic = new CompareLogic(defaultConfig);
    }

    public ComparisonResult Compare(object lhs, object rhs)
    {
        try
        {
            return compareLogic.Compare(lhs, rhs);
        }
        catch (Exception ex)
        {
            // Removing the line-length limit keeps long object dumps and serializations whole in
            // the log.
            var diffLogger = Log.WithMaxLineLength(int.MaxValue);
            // Logging failures are caught here so they cannot replace the original comparison
            // exception.
            try
            {
                diffLogger.Warn($"Failed to compare {lhs.GetType()}:\n{lhs} with {rhs.GetType()}:\n{rhs}");
                diffLogger.Warn("Serialize lhs: " + configSerializer.Serialize(lhs));
                diffLogger.Warn("Serialize rhs: " + configSerializer.Serialize(rhs));
            }
            catch (Exception exx)
            {
                diffLogger.Warn("Failed to serialize objects", exx);
            }

            // Rethrows the original exception with its stack trace intact.
            throw;
        }
    }

    public ComparisonResult Compare(object lhs, object rhs, Action<ComparisonConfig> configTune)
    {
        ComparisonResult result = default;

        ComparisonConfig cfg;

        try
        {
            // Cloning lets configTune change its copy while defaultConfig itself stays untouched.
            cfg = defaultConfig.DeepClone();
            configTune(cfg);
            // A new CompareLogic is built for each call because it must use the tuned
            // configuration.
            var compareLogic = new CompareLogic(cfg);
            result = compareLogic.Compare(lhs, rhs);
        }
        catch (Exception ex)
        {
            Log.Error($"Failed to compare\n{lhs.GetType()} {lhs}\n{rhs.GetType()} {rhs}", ex);
            throw;
        }

        return result;
    }
}
