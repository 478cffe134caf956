/*
 * Compares two object graphs with CompareNetObjects using one shared base configuration, and logs
 * details when a comparison throws before rethrowing. The two-argument overload reuses a
 * CompareLogic built once in the constructor. The overload taking an action deep-clones the base
 * configuration, lets the caller edit the copy and builds a new CompareLogic for that call only.
 */
using System;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using Force.DeepCloner;
using System.Numerics;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();

    private readonly IConfigSerializer configSerializer;
    private readonly CompareLogic compareLogic;

    /// <summary>
    /// Base settings: doubles and decimals within 0.01 count as equal (1.000 vs 1.005 match),
    /// comparison stops after 255 differences, and members marked ComparisonIgnoreAttribute are
    /// skipped, as are static fields and properties. The listed System.Numerics types get their own
    /// comparers.
    /// </summary>
    private readonly ComparisonConfig baseComparisonConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new()
        {
            typeof(ComparisonIgnoreAttribute),
        },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers = new()
        {
            new SelfTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new SelfTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new SelfTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new SelfTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new SelfTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new SelfTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new SelfTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new SelfTypeComparer<Plane>(RootComparerFactory.GetRootComparer()),
        },
    };

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        // Built once from the base config and shared by every call to the two-argument Compare.
        this.compareLogic = new CompareLogic(this.baseComparisonConfig);
    }

    public ComparisonResult Compare(object actual, object expected)
    {
        try
        {
            return compareLogic.Compare(actual, expected);
        }
        catch (Exception ex)
        {
            var logger = Log.WithMaxLineLength(int.MaxValue);
            // Dumping the objects can itself throw, for example GetType on a null argument; that
            // error is logged instead, so the original exception still reaches the rethrow.
            try
            {
                logger.Warn($"[{this}] Can't check equality of {actual.GetType()}:\n{actual}\n\nVS\n{expected.GetType()}:\n{expected}");
                logger.Warn($"[{this}] Actual object serialized:\n{configSerializer.Serialize(actual)}");
                logger.Warn($"[{this}] Expected object serialized:\n{configSerializer.Serialize(expected)}");
            }
            catch (Exception innerEx)
            {
                logger.Warn($"[{this}] {nameof(ComparisonService)} error", innerEx);
            }
            throw;
        }
    }

    public ComparisonResult Compare(object actual, object expected, Action<ComparisonConfig> updateConfigAction)
    {
        ComparisonResult result;
        try
        {
            // Cloning keeps the caller's edits off baseComparisonConfig, which the shared
            // compareLogic was built from.
            var config = baseComparisonConfig.DeepClone();
            updateConfigAction(config);
            result = new CompareLogic(config).Compare(actual, expected);
        }
        catch (Exception ex)
        {
            Log.Error($"[{this}] Can't check equality of {actual.GetType()}:\n{actual}\n\nVS\n{expected.GetType()}:\n{expected}", ex);
            throw;
        }

        return result;
    }
}
