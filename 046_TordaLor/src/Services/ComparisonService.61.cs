/*
 * Wraps a deep object-graph comparison library behind one shared configuration. That configuration
 * compares doubles and decimals within 0.01, collects at most 255 differences, skips static
 * members and members marked with the ignore attribute, and registers custom comparers for several
 * vector, matrix and big-integer types. The two-argument Compare reuses one CompareLogic built in
 * the constructor, while the overload that takes a configurator builds a fresh one per call. Both
 * overloads log a failure and then rethrow it.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Force.DeepCloner;
using JetBrains.Annotations;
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
    /// Field initializers run before the constructor body, so this config is complete when the
    /// shared CompareLogic is built from it.
    /// </summary>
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
            new EquatableTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new EquatableTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new EquatableTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new EquatableTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new EquatableTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new EquatableTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new EquatableTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new EquatableTypeComparer<Plane>(RootComparerFactory.GetRootComparer())
        }
    };

    private readonly CompareLogic compareLogic;

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        compareLogic = new CompareLogic(comparisonConfig);
    }

    [NotNull]
    public ComparisonResult Compare(object obj1, object obj2)
    {
        try
        {
            return compareLogic.Compare(obj1, obj2);
        }
        catch (Exception)
        {
            // Lifts the line length limit so the serialized dumps below are logged whole.
            var log = Log.WithMaxLineLength(int.MaxValue);
            try
            {
                log.Warn($"Failed to compare {obj1.GetType()} '{obj1}' and {obj2.GetType()} '{obj2}'");

                if (log.LogLevel >= LogLevel.Warn)
                {
                    log.Warn("First object:\n" + configSerializer.Serialize(obj1));
                    log.Warn("Second object:\n" + configSerializer.Serialize(obj2));
                }
            }
            catch (Exception dumpEx)
            {
                // A dump failure is only logged, so the rethrow below still raises the original
                // comparison exception.
                log.Warn("Error when dumping objects", dumpEx);
            }
            throw;
        }
    }

    [NotNull]
    public ComparisonResult Compare(object obj1, object obj2, Action<ComparisonConfig> configurator)
    {
        try
        {
            // Cloned deeply so the configurator cannot alter the shared config or its lists, which
            // the two-argument overload keeps using.
            var config = comparisonConfig.DeepClone();
            configurator(config);
            var logic = new CompareLogic(config);
            return logic.Compare(obj1, obj2);
        }
        catch (Exception ex)
        {
            // Unlike the first overload, this logs at error level with the exception attached and
            // dumps neither object.
            Log.Error($"Failed to compare {obj1.GetType()} '{obj1}' and {obj2.GetType()} '{obj2}'", ex);
            throw;
        }
    }
}
