/*
 * Deep-compares two object graphs with CompareNetObjects under one shared configuration. The
 * single-argument overload reuses a CompareLogic built once in the constructor. The overload that
 * takes a callback lets the caller adjust a deep clone of that configuration, so the shared
 * settings stay unchanged. Both overloads log details about the operands when comparison throws,
 * then rethrow.
 */
using System;
using System.Numerics;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using Unity;
using Activator = System.Activator;

namespace TordaLor.Services;

internal sealed class ObjectComparer : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ObjectComparer).PrepareLogger();
    private readonly IConfigSerializer configSerializer;
    private readonly CompareLogic compareLogic;

    /// <summary>
    /// Shared settings: doubles and decimals use a 0.01 precision, at most 255 differences are
    /// collected, and static fields and properties are skipped. Members carrying
    /// ComparisonIgnoreAttribute are ignored, and the listed vector, matrix, quaternion, plane and
    /// BigInteger types are routed through ExactTypeComparer.
    /// </summary>
    private readonly ComparisonConfig comparisonConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new()
        {
            typeof(ComparisonIgnoreAttribute)
        },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers = new()
        {
            new ExactTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Plane>(RootComparerFactory.GetRootComparer()),
        },
    };

    public ObjectComparer(IConfigSerializer serializer)
    {
        configSerializer = serializer;
        // This is built once so every single-argument Compare call reuses it rather than
        // constructing a new CompareLogic.
        compareLogic = new(comparisonConfig);
    }

    public ComparisonResult Compare(object lhs, object rhs)
    {
        try
        {
            return compareLogic.Compare(lhs, rhs);
        }
        catch (Exception)
        {
            // This lifts the line length limit so the full text and serialized forms of both
            // operands reach the log.
            var log = Log.WithMaxLineLength(int.MaxValue);
            // The diagnostics sit in their own try. A failure in GetType, ToString or
            // serialization, such as a null operand, is then only logged and does not replace the
            // original comparison exception.
            try
            {
                log.Warn($"{StringResources.GetString(28937)}{lhs.GetType()}{StringResources.GetString(28302)}{lhs}{StringResources.GetString(28306)}{rhs.GetType()}{StringResources.GetString(28302)}{rhs}");
                log.Warn(StringResources.GetString(28312) + configSerializer.Serialize(lhs));
                log.Warn(StringResources.GetString(26779) + configSerializer.Serialize(rhs));
            }
            catch (Exception aex)
            {
                log.Warn(StringResources.GetString(26806), aex);
            }

            // A bare throw rethrows the comparison exception with its original stack trace.
            throw;
        }
    }

    public ComparisonResult Compare(object lhs, object rhs, Action<ComparisonConfig> cfgFunc)
    {
        try
        {
            // The clone comes first because cfgFunc mutates the config it is given. Editing
            // comparisonConfig directly would change the settings for every later comparison.
            var newConfig = comparisonConfig.DeepClone();
            cfgFunc(newConfig);
            // A fresh CompareLogic is needed because the cached one was built from the shared
            // configuration, not the adjusted copy.
            return new CompareLogic(newConfig).Compare(lhs, rhs);
        }
        catch (Exception ex)
        {
            Log.Error($"Failed to deep compare objects of type {lhs.GetType()}: {lhs} and {rhs.GetType()}: {rhs}", ex);
            throw;
        }
    }
}
