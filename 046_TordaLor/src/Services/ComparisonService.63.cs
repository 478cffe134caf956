/*
 * Compares two object graphs with CompareNetObjects under one shared configuration: tolerant
 * floating-point and decimal precision, a cap on reported differences, members marked with
 * ComparisonIgnoreAttribute skipped, and custom comparers for System.Numerics types. The plain
 * overload reuses a CompareLogic built once in the constructor. The overload that takes a callback
 * works on a deep copy of the settings, so per-call changes never reach the shared instance. Both
 * overloads log failures and rethrow the original exception.
 */
using System;
using System.Collections.Generic;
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
    /// Shared settings: doubles and decimals that differ by less than 0.01 count as equal, so 1.000
    /// and 1.005 match. Comparison stops after 255 differences, and static fields and properties
    /// are not compared.
    /// </summary>
    private readonly ComparisonConfig comparisonConfig = new()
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
            new ExactTypeComparer<System.Numerics.Vector2>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Vector3>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Vector4>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.BigInteger>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Quaternion>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Plane>(RootComparerFactory.GetRootComparer())
        }
    };

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        // Built once from the shared settings and reused by every call to the two-argument
        // overload.
        compareLogic = new CompareLogic(comparisonConfig);
    }

    public ComparisonResult Compare(object? left, object? right)
    {
        try
        {
            return compareLogic.Compare(left, right);
        }
        catch (Exception)
        {
            var logger = Log.WithMaxLineLength(int.MaxValue);
            // Logging runs inside its own try, so a failure to log or serialize cannot replace the
            // comparison exception rethrown below.
            try
            {
                logger.Warn($@"Exception was thrown during comparison of {left.GetType()}@{left} with {right.GetType()}@{right}");
                logger.Warn("Comparing left(serialized):" + configSerializer.Serialize(right));
                logger.Warn("Comparing right(serialized):" + configSerializer.Serialize(left));
            }
            catch (Exception e)
            {
                logger.Warn("Exception was thrown during logging comparison failure", e);
            }

            // A bare throw keeps the original stack trace of the comparison failure.
            throw;
        }
    }

    public ComparisonResult Compare(object? left, object? right, Action<ComparisonConfig> configure)
    {
        var resultRef = default(ComparisonResult);
        try
        {
            // The callback receives this deep copy, so its changes apply only to this call and
            // never alter the shared settings or compareLogic.
            var configCopy = comparisonConfig.DeepClone();
            configure(configCopy);

            // A new CompareLogic is built for each call because the settings may differ every
            // time.
            resultRef = new CompareLogic(configCopy).Compare(left, right);
        }
        catch (Exception e)
        {
            Log
                .Error(
                    $@"Exception was thrown during comparison of {left.GetType()}@{left} with {right.GetType()}@{right}",
                    e);
            throw;
        }

        return resultRef;
    }
}
