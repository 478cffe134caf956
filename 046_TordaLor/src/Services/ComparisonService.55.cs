/*
 * Deep-compares two object graphs with CompareNetObjects under one shared configuration. That
 * configuration ignores members marked ComparisonIgnoreAttribute, skips static members, compares
 * decimals and doubles to a 0.01 precision, and sends System.Numerics types through custom
 * comparers. The two-argument Compare reuses a CompareLogic built once in the constructor, while
 * the overload taking a callback works on a deep copy of the configuration. Both overloads log a
 * failure and then rethrow it.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Reactive;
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

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        // Field initializers run before the constructor body, so comparisonConfig is already
        // filled in when this CompareLogic is built from it.
        compareLogic = new CompareLogic(comparisonConfig);
    }

    /// <summary>
    /// Shared by the cached compareLogic and, as a clone, by every configured comparison, so it
    /// must not be changed after construction.
    /// </summary>
    private readonly ComparisonConfig comparisonConfig = new()
    {
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type>
        {
            typeof(ComparisonIgnoreAttribute),
        },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        DoublePrecision = 0.01,
        CustomComparers = new List<BaseTypeComparer>
        {
            new NumericsTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new NumericsTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new NumericsTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new NumericsTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new NumericsTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new NumericsTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new NumericsTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new NumericsTypeComparer<Plane>(RootComparerFactory.GetRootComparer())
        }
    };

    public ComparisonResult Compare(object first, object second)
    {
        return CompareWithLogging(first, second);
    }

    private ComparisonResult CompareWithLogging(object first, object second)
    {
        try
        {
            return compareLogic.Compare(first, second);
        }
        catch (Exception)
        {
            // The line length limit is lifted so the serialized dumps below are logged whole.
            var logHelper = Log.WithMaxLineLength(int.MaxValue);
            // The inner try keeps a failure while serializing or logging from replacing the
            // comparison exception.
            try
            {
                logHelper.Warn($"Failed to compare {first.GetType()} {first} vs {second.GetType()} {second}");
                logHelper.Warn(Environment.NewLine + "First:" + Environment.NewLine + configSerializer.Serialize(first));
                logHelper.Warn(Environment.NewLine + "Second:" + Environment.NewLine + configSerializer.Serialize(second));
            }
            catch (Exception e)
            {
                logHelper.Warn("Failed to even produce object comparison/serialization", e);
            }

            // A bare throw rethrows the original comparison exception with its stack trace.
            throw;
        }
    }

    public ComparisonResult Compare(object first, object second, Action<ComparisonConfig> configure)
    {
        try
        {
            // Cloning lets the callback change settings without touching the shared configuration
            // used by compareLogic.
            var config = comparisonConfig.DeepClone();
            configure(config);
            var logic = new CompareLogic(config);
            var result = logic.Compare(first, second);
            return result;
        }
        catch (Exception e)
        {
            // This path logs only the types and ToString values, with no serialized dumps.
            Log.Error($"Failed to compare object {first.GetType()} {first} vs {second.GetType()} {second}", e);
            throw;
        }
    }
}
