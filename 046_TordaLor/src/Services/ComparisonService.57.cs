/*
 * Compares two object graphs by value with CompareNetObjects, using one base configuration: a 0.01
 * tolerance for doubles and decimals, at most 255 reported differences, no static members, members
 * marked ComparisonIgnoreAttribute skipped, and dedicated comparers for several System.Numerics
 * types and BigInteger. The two-argument overload reuses a CompareLogic built once in the
 * constructor. The three-argument overload clones the base configuration so a caller can adjust it
 * for one call. Both overloads log the inputs when comparison throws, then rethrow.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using Newtonsoft.Json;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
    private readonly IConfigSerializer serializer;
    private readonly CompareLogic comparer;

    /// <summary>
    /// With DoublePrecision 0.01, 1.00 and 1.005 compare equal, while 1.00 and 1.02 differ.
    /// </summary>
    private readonly ComparisonConfig compareConfig = new()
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
            new ExactTypeComparer<Plane>(RootComparerFactory.GetRootComparer())
        },
    };

    public ComparisonService(IConfigSerializer serializer)
    {
        this.serializer = serializer;
        // Built once from the shared config, so every Compare(a, b) call reuses this instance.
        comparer = new CompareLogic(compareConfig);
    }

    public ComparisonResult Compare(object a, object b)
    {
        try
        {
            return comparer.Compare(a, b);
        }
        catch (Exception)
        {
            // Lifts the line-length limit so the serialized objects are logged in full.
            var log = Log.WithMaxLineLength(int.MaxValue);
            // Serializing can itself throw; the inner catch keeps that failure from replacing the
            // comparison exception, which throw; then rethrows with its original stack trace.
            try
            {
                log.Warn($"Failed to compare objects: {a.GetType()} {a} vs {b.GetType()} {b}");
                log.Warn($"Serialized first object: {serializer.Serialize(a)}");
                log.Warn($"Serialized second object: {serializer.Serialize(b)}");
            }
            catch (Exception ex)
            {
                log.Warn("Failed to serialize objects", ex);
            }

            throw;
        }
    }

    public ComparisonResult Compare(object a, object b, Action<ComparisonConfig> configKeeper)
    {
        try
        {
            // Cloning keeps configKeeper's changes out of compareConfig and the shared comparer.
            var config = compareConfig.DeepClone();
            configKeeper(config);
            return new CompareLogic(config).Compare(a, b);
        }
        catch (Exception e)
        {
            Log.Error($"Failed to compare objects: {a.GetType()} {a} vs {b.GetType()} {b}", e);
            throw;
        }
    }
}
