/*
 * Deep-compares two object graphs with the CompareNetObjects library under one shared
 * configuration. The plain Compare reuses a CompareLogic built once in the constructor. The
 * overload that takes a callback deep-clones that configuration, so per-call changes stay local.
 * When either comparison throws, the operands are logged and the original exception is rethrown.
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
    private readonly CompareLogic compareLogic;
    /// <summary>
    /// The vector, matrix, quaternion, plane and BigInteger types each get an ExactTypeComparer
    /// over the library's root comparer. Members marked ComparisonIgnoreAttribute and all static
    /// members are skipped. Decimals and doubles count as equal within 0.01, so 1.000 and 1.005
    /// match.
    /// </summary>
    private readonly ComparisonConfig comparisonConfig = new ComparisonConfig
    {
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
        AttributesToIgnore = new List<Type>
        {
            typeof(ComparisonIgnoreAttribute)
        },
        MaxDifferences = byte.MaxValue,
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        DoublePrecision = 0.01
    };

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        // Both the field and this CompareLogic use the same config instance; the overload below
        // clones it and never mutates it.
        compareLogic = new CompareLogic(comparisonConfig);
    }

    public ComparisonResult Compare(object first, object second)
    {
        try
        {
            return compareLogic.Compare(first, second);
        }
        catch (Exception)
        {
            // Raises the logger's line-length limit to int.MaxValue for the serialized dumps that
            // follow.
            var log = Log.WithMaxLineLength(int.MaxValue);
            // Errors raised while dumping the operands are logged and swallowed, so the rethrow
            // below still carries the comparison's own exception.
            try
            {
                log.Warn(EncodedStrings.GetString(7820) + first.GetType() + EncodedStrings.GetString(6494) + first +
                       EncodedStrings.GetString(6589) + second.GetType() + EncodedStrings.GetString(6494) + second);
                log.Warn(EncodedStrings.GetString(3249) + configSerializer.Serialize(first));
                log.Warn(EncodedStrings.GetString(3301) + configSerializer.Serialize(second));
            }
            catch (Exception e)
            {
                log.Warn(EncodedStrings.GetString(3791), e);
            }

            // A bare throw keeps the original stack trace.
            throw;
        }
    }

    public ComparisonResult Compare(object first, object second,
        Action<ComparisonConfig> configure)
    {
        try
        {
            // A callback that sets MaxDifferences = 1 therefore affects only this call, never the
            // shared comparisonConfig.
            var config = comparisonConfig.DeepClone();
            configure.Invoke(config);
            return new CompareLogic(config).Compare(first, second);
        }
        catch (Exception e)
        {
            Log.Error(EncodedStrings.GetString(2442) + first.GetType() + EncodedStrings.GetString(13984) + first +
                      EncodedStrings.GetString(14067) + second.GetType() + EncodedStrings.GetString(13984) + second, e);
            throw;
        }
    }
}
