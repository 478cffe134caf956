/*
 * Compares two object graphs with CompareNetObjects under one shared configuration: members marked
 * with ComparisonIgnoreAttribute and static members are skipped, doubles and decimals may differ
 * by up to 0.01, at most 255 differences are collected, and System.Numerics values and BigInteger
 * go through exact-type comparers. The two-argument Compare reuses the CompareLogic built once in
 * the constructor. The overload with a callback runs on its own copy of the settings. Both
 * overloads log and then rethrow any failure.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using System.Runtime.CompilerServices;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private readonly IConfigSerializer configSerializer;

    private static readonly IFluentLog log = typeof(ComparisonService).PrepareLogger();
    private readonly CompareLogic compareLogic;
    
    private readonly ComparisonConfig config = new()
    {
        AttributesToIgnore = new List<Type> {typeof(ComparisonIgnoreAttribute)},
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DoublePrecision = 0.01,
        DecimalPrecision = 0.01m,
        MaxDifferences = 255,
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

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        compareLogic = new CompareLogic(config);
    }

    public ComparisonResult Compare(object a, object b)
    {
        try
        {
            return compareLogic.Compare(a, b);
        }
        catch (Exception)
        {
            // These warnings carry whole serialized operands, so the line length is set to
            // int.MaxValue.
            var fluentLog = log.WithMaxLineLength(int.MaxValue);
            // If describing or serializing the operands fails, that error is logged and the
            // original comparison exception is still rethrown below.
            try
            {
                fluentLog.Warn($"Exception arised during comparison of `{a.GetType()}`:`{a}` with `{b.GetType()}`:`{b}`");
                fluentLog.Warn("First operand was:\n" + configSerializer.Serialize(a));
                fluentLog.Warn("Second operand was:\n" + configSerializer.Serialize(b));
            }
            catch (Exception ex)
            {
                fluentLog.Warn("Error writing serialized fields", ex);
            }

            // A bare throw keeps the original exception and its stack trace.
            throw;
        }
    }

    public ComparisonResult Compare(object a, object b, Action<ComparisonConfig> extra)
    {
        ComparisonResult result;
        try
        {
            // The clone lets the callback change settings without altering the shared config that
            // compareLogic was built from.
            var configCopy = config.DeepClone();
            extra(configCopy);
            result = new CompareLogic(configCopy).Compare(a, b);
        }
        catch (Exception e)
        {
            log.Error($"Exception arised during comparison of `{a.GetType()}`:`{a}` with `{b.GetType()}`:`{b}`", e);
            throw;
        }

        return result;
    }
}
