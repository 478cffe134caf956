/*
 * Compares two object graphs for differences with one shared configuration and returns the
 * differences as a ComparisonResult. The constructor builds a reusable comparer from that
 * configuration. A second overload lets a caller adjust a private copy of the configuration for a
 * single call. When a comparison throws, both overloads log the types and values of the two
 * objects and then rethrow the original exception.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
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
    /// Shared settings: doubles and decimals that differ by no more than 0.01 count as equal,
    /// reporting stops at 255 differences, members marked with ComparisonIgnoreAttribute are
    /// skipped, static members are not compared, and the listed System.Numerics types use
    /// VectorComparer.
    /// </summary>
    private readonly ComparisonConfig diffConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type> { typeof(ComparisonIgnoreAttribute) },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers = new List<BaseTypeComparer>
        {
            new VectorComparer<System.Numerics.Vector2>(RootComparerFactory.GetRootComparer()),
            new VectorComparer<System.Numerics.Vector3>(RootComparerFactory.GetRootComparer()),
            new VectorComparer<System.Numerics.Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new VectorComparer<System.Numerics.Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new VectorComparer<System.Numerics.Vector4>(RootComparerFactory.GetRootComparer()),
            new VectorComparer<System.Numerics.BigInteger>(RootComparerFactory.GetRootComparer()),
            new VectorComparer<System.Numerics.Quaternion>(RootComparerFactory.GetRootComparer()),
            new VectorComparer<System.Numerics.Plane>(RootComparerFactory.GetRootComparer()),
        }
    };

    private readonly CompareLogic diffLogic;

    public ComparisonService(IConfigSerializer serializer)
    {
        configSerializer = serializer;
        // Built once and reused by the two-argument Compare, so changes that one call needs must
        // go through the overload that takes a mutator.
        diffLogic = new CompareLogic(diffConfig);
    }

    public ComparisonResult Compare(object a, object b)
    {
        try
        {
            return diffLogic.Compare(a, b);
        }
        catch (Exception)
        {
            var log = Log.WithMaxLineLength(int.MaxValue);
            // The inner try keeps a failure while logging or serializing from replacing the
            // comparison error. For example, a null argument makes GetType throw, which the catch
            // below logs.
            try
            {
                log.Warn($@"Error in comparison, objectA type: {a.GetType()}, value: {a} objectB type: {b.GetType()}, value: {b}");
                log.Warn($@"obj A, serialized: {configSerializer.Serialize(a)}");
                log.Warn($@"obj B, serialized: {configSerializer.Serialize(b)}");
            }
            catch (Exception exx)
            {
                log.Warn("Error serializing diff objects", exx);
            }

            // A bare throw rethrows the original comparison exception with its stack trace intact.
            throw;
        }
    }

    public ComparisonResult Compare(object a, object b, Action<ComparisonConfig> configMutator)
    {
        ComparisonResult result;
        ComparisonConfig config;
        try
        {
            // Cloning the settings keeps the mutator's changes off the shared diffConfig, so later
            // calls are unaffected.
            config = diffConfig.DeepClone();
            // Exceptions thrown by the mutator itself are logged and rethrown by the catch below.
            configMutator(config);
            result = new CompareLogic(config).Compare(a, b);
        }
        catch (Exception e)
        {
            Log.Error($@"Error in comparison, objectA type: {a.GetType()}, objectA: {a} objectB type: {b.GetType()}, objectB: {b}", e);
            throw;
        }

        return result;
    }
}
