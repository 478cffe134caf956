/*
 * Compares two object graphs with CompareNetObjects under one default configuration: doubles and
 * decimals within 0.01 count as equal, members marked ComparisonIgnoreAttribute and static members
 * are skipped, at most 255 differences are gathered, and System.Numerics types get dedicated
 * comparers. The plain Compare reuses a CompareLogic built once in the constructor, while the
 * overload taking a callback builds a fresh one per call. Both overloads log the operands on
 * failure and rethrow.
 */
namespace TordaLor.Services;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using Logging;
using Modularity;
using Scaffolding;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger(null);

    private readonly IConfigSerializer configSerializer;
    private readonly CompareLogic compareLogic;
    private readonly ComparisonConfig comparisonConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type>
        {
            typeof(ComparisonIgnoreAttribute),
        },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = new decimal(0.01),
        CustomComparers = new List<BaseTypeComparer>
        {
            new NumericsTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new NumericsTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new NumericsTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new NumericsTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new NumericsTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new NumericsTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new NumericsTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new NumericsTypeComparer<Plane>(RootComparerFactory.GetRootComparer())
        } 
    };

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        // Built once from the default config and shared by every call to the two-argument Compare.
        compareLogic = new CompareLogic(comparisonConfig);
    }

    public ComparisonResult Compare(object lhs, object rhs)
    {
        try
        {
            return compareLogic.Compare(lhs, rhs);
        }
        catch (Exception)
        {
            // The line length limit is lifted so the serialized operands below are written in
            // full.
            var logger = Log.WithMaxLineLength(int.MaxValue);
            // Serializing an operand can itself throw; that error is logged here instead, so the
            // comparison exception is still the one rethrown.
            try
            {
                logger.Warn($"Could not comapre {lhs.GetType()} {lhs} with {rhs.GetType()} {rhs}");
                logger.Warn($"LHS: {configSerializer.Serialize(lhs)}");
                logger.Warn($"RHS: {configSerializer.Serialize(rhs)}");
            }
            catch (Exception ex2)
            {
                logger.Warn($"Failed to serilize one of object being compared", ex2);
            }
            throw;
        }
    }

    public ComparisonResult Compare(object lhs, object rhs, Action<ComparisonConfig> configure)
    {
        ComparisonResult result;
        try
        {
            // The callback edits a deep copy, so its changes stay within this call: setting
            // MaxDifferences to 1 here leaves the shared config at 255.
            var clonedConfiguration = comparisonConfig.DeepClone();
            configure.Invoke(clonedConfiguration);
            result = new CompareLogic(clonedConfiguration).Compare(lhs, rhs);
        }
        catch (Exception ex)
        {
            Log.Error($"Failed to compare objects using custom configuration, lhs: {lhs.GetType()} {lhs}, rhs: {rhs.GetType()} {rhs}", ex);
            throw;
        }

        return result;
    }
}
