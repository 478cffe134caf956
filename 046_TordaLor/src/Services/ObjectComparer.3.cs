/*
 * Compares two object graphs with the CompareNetObjects library under one shared configuration,
 * and logs details before rethrowing when a comparison fails. The configuration tolerates small
 * floating-point and decimal differences, skips static members and members marked with
 * ComparisonIgnoreAttribute, and adds comparers for System.Numerics types. The two-argument
 * Compare reuses a single CompareLogic built in the constructor. The three-argument overload lets
 * the caller adjust a private copy of that configuration.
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

internal sealed class ObjectComparer : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ObjectComparer).PrepareLogger();
    private readonly IConfigSerializer configSerializer;
    /// <summary>
    /// Doubles and decimals that differ by less than 0.01, such as 1.004 and 1.010, count as equal,
    /// and a comparison stops collecting after 255 differences.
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
        DecimalPrecision = 0.01M,
        CustomComparers =
        {
            new NumericsTypeComparer<System.Numerics.Vector2>(RootComparerFactory.GetRootComparer()),
            new NumericsTypeComparer<System.Numerics.Vector3>(RootComparerFactory.GetRootComparer()),
            new NumericsTypeComparer<System.Numerics.Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new NumericsTypeComparer<System.Numerics.Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new NumericsTypeComparer<System.Numerics.Vector4>(RootComparerFactory.GetRootComparer()),
            new NumericsTypeComparer<System.Numerics.BigInteger>(RootComparerFactory.GetRootComparer()),
            new NumericsTypeComparer<System.Numerics.Quaternion>(RootComparerFactory.GetRootComparer()),
            new NumericsTypeComparer<System.Numerics.Plane>(RootComparerFactory.GetRootComparer())
        }
    };
    private readonly CompareLogic compareLogic;

    public ObjectComparer(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        // Built once from the shared configuration and reused by every two-argument comparison.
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
            // The line-length limit is raised to int.MaxValue so the serialized dumps below are
            // logged in full.
            var info = Log.WithMaxLineLength(int.MaxValue);
            // Logging is wrapped in its own try so that a throwing ToString, GetType or serializer
            // call cannot replace the original comparison exception.
            try
            {
                info.Warn($"Can't compare {first.GetType()}:{first} to {second.GetType()}:{second}");
                info.Warn($"Left: {configSerializer.Serialize(second)}");
                info.Warn($"Right: {configSerializer.Serialize(first)}");
            }
            catch (Exception ex)
            {
                info.Warn("Failed to serialize left", ex);
            }

            // A bare throw rethrows the original comparison exception with its stack trace intact.
            throw;
        }
    }

    public ComparisonResult Compare(object first, object second, Action<ComparisonConfig> configure)
    {
        ComparisonResult result = default;

        try
        {
            // The deep clone keeps caller changes out of the shared configuration used by
            // compareLogic.
            var cfg = comparisonConfig.DeepClone();
            configure(cfg);

            result = new CompareLogic(cfg).Compare(first, second);
        }
        catch (Exception e)
        {
            Log.Error($"Can't compare {first.GetType()}:{first} to {second.GetType()}:{second}", e);
            throw;
        }

        return result;
    }
}
