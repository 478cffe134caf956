/*
 * Runs deep object comparisons through one shared CompareNetObjects configuration and logs the
 * operands when a comparison throws. The shared config treats doubles and decimals within 0.01 as
 * equal, stops after 255 differences, skips members marked with ComparisonIgnoreAttribute and all
 * static members, and hands the listed System.Numerics types to ObjectEqualityComparer. The plain
 * overload reuses one CompareLogic built in the constructor, while the configurable overload
 * clones the config on every call.
 */
using System;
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
    /// Both overloads share this config, and the configurable overload never changes it because it
    /// works on a deep clone.
    /// </summary>
    private readonly ComparisonConfig comparisonConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore =
        {
            typeof(ComparisonIgnoreAttribute)
        },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers =
        {
            new ObjectEqualityComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new ObjectEqualityComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new ObjectEqualityComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new ObjectEqualityComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new ObjectEqualityComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new ObjectEqualityComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new ObjectEqualityComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new ObjectEqualityComparer<Plane>(RootComparerFactory.GetRootComparer())
        }
    };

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
        catch (Exception)
        {
            // The logger's line length limit is set to int.MaxValue so the long serialized
            // operands below are not cut short.
            var fluentLog = Log.WithMaxLineLength(int.MaxValue);
            // Logging failures are caught here so that the original comparison exception still
            // reaches the throw below.
            try
            {
                fluentLog.Warn($"Failed to compare {first.GetType()}: `{first}` with {second.GetType()}: `{second}`");
                // Operands that the serializer reports it cannot handle are left out of the log.
                if (configSerializer.CanSerialize(first))
                {
                    fluentLog.Warn("a: " + configSerializer.Serialize(first));
                }

                if (configSerializer.CanSerialize(second))
                {
                    fluentLog.Warn("b: " + configSerializer.Serialize(second));
                }
            }
            catch (Exception ex2)
            {
                fluentLog.Warn("Failed to serialize operands", ex2);
            }

            // Rethrows the original comparison exception with its stack trace, so logging never
            // swallows the failure.
            throw;
        }
    }

    public ComparisonResult Compare(
        object first,
        object second,
        Action<ComparisonConfig> configure)
    {
        ComparisonResult result;
        try
        {
            // The clone keeps changes made by configure local to this call, so raising
            // MaxDifferences here leaves the shared 255 in place.
            var config = comparisonConfig.DeepClone();
            configure(config);
            result = new CompareLogic(config).Compare(first, second);
        }
        catch (Exception ex)
        {
            Log.Error(
                $"Failed to compare {first.GetType()}: `{first}` with {second.GetType()}: `{second}`", ex);
            throw;
        }

        return result;
    }
}
