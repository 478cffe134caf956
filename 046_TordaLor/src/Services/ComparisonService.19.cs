/*
 * Deep-compares two object graphs with the CompareNetObjects library under one shared
 * configuration: a 0.01 tolerance for doubles and decimals, at most 255 differences, members
 * marked ComparisonIgnoreAttribute skipped, static members excluded, and dedicated comparers for
 * System.Numerics types and BigInteger. The plain overload reuses the CompareLogic built in the
 * constructor. The overload that takes a builder works on a per-call copy of that configuration.
 * Both log a failure and rethrow it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using System.Numerics;
using Force.DeepCloner;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
    private readonly IConfigSerializer configSerializer;
    private readonly ComparisonConfig comparisonConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type> { typeof(ComparisonIgnoreAttribute) },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers = new List<BaseTypeComparer>()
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
    private readonly CompareLogic compareLogic;

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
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
            // Lifts the line-length limit so the full text of both objects reaches the log.
            var log = Log.WithMaxLineLength(int.MaxValue);
            // Serializing either object can throw as well; that second failure is only logged so
            // it cannot replace the original exception.
            try
            {
                log.Warn($"Failed to compare objects 1st: {first.GetType()} {first} - 2nd: {second.GetType()} {second}");
                log.Warn(" ________ 1st _________ " + configSerializer.Serialize(second));
                log.Warn(" ________ 2nd _________ " + configSerializer.Serialize(first));
            }
            catch (Exception ex)
            {
                log.Warn("Failed to format config", ex);
            }

            // A bare throw rethrows the comparison failure with its original stack trace.
            throw;
        }
    }

    public ComparisonResult Compare(object first, object second, Action<ComparisonConfig> configBuilder)
    {
        try
        {
            // Cloning keeps the builder's edits to this call; editing comparisonConfig directly
            // would change the defaults for every later comparison.
            var config = comparisonConfig.DeepClone();
            configBuilder(config);
            // A new CompareLogic is built on each call because the configuration differs per call.
            var logic = new CompareLogic(config);
            return logic.Compare(first, second);
        }
        catch (Exception e)
        {
            // Exceptions thrown by configBuilder are caught and logged here too; unlike the plain
            // overload, no serialized dumps are written.
            Log.Error($"Failed to compare objects 1st: {first.GetType()} {first} - 2nd: {second.GetType()} {second}", e);
            throw;
        }
    }
}
