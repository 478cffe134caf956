/*
 * Compares two object graphs through CompareNetObjects with one shared configuration. Doubles and
 * decimals are compared within 0.01, at most 255 differences are collected, static members and
 * members carrying ComparisonIgnoreAttribute are skipped, and the listed numeric vector, matrix,
 * plane, quaternion and BigInteger types use an exact type comparer. The plain overload reuses a
 * CompareLogic built once in the constructor. The other overload compares with a per-call copy
 * that the caller may adjust. Both log context on failure and then rethrow.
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
    private readonly IConfigSerializer configSerializer;
    private readonly CompareLogic compareLogic;

    /// <summary>
    /// Shared by every call, so it must not be mutated after construction; the adjustable overload
    /// works on a deep clone instead.
    /// </summary>
    private readonly ComparisonConfig config = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type> { typeof(ComparisonIgnoreAttribute) },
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

    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
    
    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        // Field initializers run before this body, so the logic is built from the fully populated
        // configuration.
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
            // Lifts the line-length limit so serialized object dumps are logged whole.
            var log = Log.WithMaxLineLength(int.MaxValue);
            // Serialization can itself fail; this inner catch keeps that from replacing the
            // original comparison exception rethrown below.
            try
            {
                log.Warn($"Could not compare objects of type {left.GetType()}, Object: {left}, Type: {right.GetType()}, Value: {right}");
                log.Warn($"Left: {configSerializer.Serialize(left)}");
                log.Warn($"Right: {configSerializer.Serialize(right)}");
            }
            catch (Exception ex2)
            {
                log.Warn("Exception occured while trying to serialize objects to config", ex2);
            }

            throw;
        }
    }

    public ComparisonResult Compare(object left, object right, Action<ComparisonConfig> modify)
    {
        ComparisonConfig config;
        try
        {
            // Cloning lets modify change settings without altering the configuration held by the
            // shared compareLogic.
            config = this.config.DeepClone();
            modify(config);
            return new CompareLogic(config).Compare(left, right);
        }
        catch (Exception ex)
        {
            Log.Error($"Could not compare objects of type {left.GetType()}, Object: {left}, Type: {right.GetType()}, Value: {right}", ex);
            throw;
        }
    }
}
