/*
 * Deep-compares two object graphs with CompareNetObjects, using one shared configuration per
 * instance. The two-argument Compare reuses a single CompareLogic built in the constructor. The
 * overload with a configurator works on a deep copy of that configuration and builds a throwaway
 * comparer for that one call. Both overloads log the failing arguments and then rethrow the
 * original exception.
 */
using System;
using System.Numerics;
using Force.DeepCloner;
using JetBrains.Annotations;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using ReactiveUI;
using Unity;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
    private readonly IConfigSerializer configSerializer;
    private readonly CompareLogic comparer;
    /// <summary>
    /// Doubles and decimals within 0.01 count as equal and at most 255 differences are collected.
    /// Static members and members marked ComparisonIgnoreAttribute are skipped, and each listed
    /// numeric or vector type gets an ExactTypeComparer.
    /// </summary>
    private readonly ComparisonConfig config = new ComparisonConfig
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new System.Collections.Generic.List<Type> {typeof(ComparisonIgnoreAttribute)},
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers = new System.Collections.Generic.List<BaseTypeComparer>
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

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        comparer = new CompareLogic(config);
    }

    public ComparisonResult Compare(object first, object second)
    {
        try
        {
            return comparer.Compare(first, second);
        }
        catch (Exception ex)
        {
            // The line length is set to int.MaxValue for the possibly long serialized dumps logged
            // below.
            var errorLog = Log.WithMaxLineLength(int.MaxValue);
            // This inner try keeps a failure in GetType, ToString or Serialize from replacing the
            // comparison exception. That failure is logged as a warning instead.
            try
            {
                errorLog.Warn($"Failed to compare {first.GetType()} '{first}' and {second.GetType()} '{second}'");
                errorLog.Warn($"First object: {configSerializer.Serialize(first)}");
                errorLog.Warn($"Second object: {configSerializer.Serialize(second)}");
            }
            catch (Exception ex1)
            {
                errorLog.Warn("Failed to serialize comparison arguments", ex1);
            }
            // A bare throw rethrows the original comparison exception with its stack trace intact.
            throw;
        }
    }

    public ComparisonResult Compare(object first, object second, Action<ComparisonConfig> configurator)
    {
        try
        {
            // The clone lets the configurator change settings without touching the shared config
            // used by the other overload.
            var localConfig = config.DeepClone();
            configurator(localConfig);
            var localComparator = new CompareLogic(localConfig);
            return localComparator.Compare(first, second);
        }
        catch (Exception ex)
        {
            // Exceptions thrown by the configurator also land here. Only types and ToString values
            // are logged, without serialized dumps.
            Log.Error($"Failed to compare {first.GetType()} '{first}' and {second.GetType()} '{second}'", ex);
            throw;
        }
    }
}
