/*
 * Deep-compares two object graphs with CompareNetObjects under one shared configuration, logging
 * any failure and rethrowing it. The plain overload reuses a CompareLogic built once in the
 * constructor. The overload taking a callback works on a deep clone of that configuration, so
 * caller changes never reach the shared settings.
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
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
    private readonly IConfigSerializer configSerializer;

    private readonly CompareLogic CompareLogic;

    /// <summary>
    /// Field initializers run before the constructor body, so these settings are ready when the
    /// constructor builds CompareLogic. With 0.01 precision, doubles 1.000 and 1.005 compare equal,
    /// while 1.00 and 1.05 differ.
    /// </summary>
    private readonly ComparisonConfig ComparisonConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type> { typeof(ComparisonIgnoreAttribute) },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers = new List<BaseTypeComparer>
        {
            new StructComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new StructComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new StructComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new StructComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new StructComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new StructComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new StructComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new StructComparer<Plane>(RootComparerFactory.GetRootComparer()),
        },
    };

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        CompareLogic = new CompareLogic(ComparisonConfig);
    }

    public ComparisonResult Compare(object lhs, object rhs)
    {
        try
        {
            return CompareLogic.Compare(lhs, rhs);
        }
        catch (Exception e)
        {
            // The logger is given an int.MaxValue line-length setting so that long serialized
            // objects can be logged in full.
            var log = Log.WithMaxLineLength(int.MaxValue);
            // Serialization has its own try so that a serializer failure is only logged and the
            // comparison exception still propagates.
            try
            {
                log.Warn($"Failed comparison of {lhs.GetType()} - {lhs} / {rhs.GetType()} - {rhs}");
                log.Warn($"LHS: {configSerializer.Serialize(lhs)}");
                log.Warn($"RHS: {configSerializer.Serialize(rhs)}");
            }
            catch (Exception exx)
            {
                log.Warn($"Failed to serialize the data due to error", exx);
            }
            // A bare throw rethrows the original comparison exception with its stack trace.
            throw;
        }
    }

    public ComparisonResult Compare(object lhs, object rhs, Action<ComparisonConfig> config)
    {
        ComparisonResult result;
        ComparisonConfig configCopy;
        try
        {
            // Cloning keeps the callback's edits out of the shared config that the cached
            // CompareLogic was built from.
            configCopy = ComparisonConfig.DeepClone();
            config(configCopy);

            // A fresh CompareLogic is needed here because the cached one uses the unmodified
            // settings.
            result = new CompareLogic(configCopy).Compare(lhs, rhs);
            return result;
        }
        catch (Exception e)
        {
            Log.Error($"Comparison of {lhs.GetType()} - {lhs} / {rhs.GetType()} - {rhs}", e);
            throw;
        }
    }
}
