/*
 * Compares two object graphs with a CompareNetObjects engine that is built once over a shared
 * default configuration. The plain overload reuses that engine. The overload with a callback
 * deep-clones the defaults, lets the caller adjust the clone and builds a one-off engine. Both
 * overloads log failures and rethrow the original exception.
 */
using System;
using System.Runtime.CompilerServices;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using Newtonsoft.Json;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Logger = typeof(ComparisonService).PrepareLogger();

    private readonly IConfigSerializer configSerializer;

    private readonly CompareLogic compareLogic;
    /// <summary>
    /// Doubles and decimals within 0.01 count as equal (1.000 vs 1.005 passes), and at most 255
    /// differences are collected.
    /// </summary>
    private readonly ComparisonConfig defaultComparisonConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new() {typeof(ComparisonIgnoreAttribute)},
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers =
        {
            new GenericTypeComparer<System.Numerics.Vector2>(RootComparerFactory.GetRootComparer()), 
            new GenericTypeComparer<System.Numerics.Vector3>(RootComparerFactory.GetRootComparer()), 
            new GenericTypeComparer<System.Numerics.Matrix3x2>(RootComparerFactory.GetRootComparer()), 
            new GenericTypeComparer<System.Numerics.Matrix4x4>(RootComparerFactory.GetRootComparer()), 
            new GenericTypeComparer<System.Numerics.Vector4>(RootComparerFactory.GetRootComparer()), 
            new GenericTypeComparer<System.Numerics.BigInteger>(RootComparerFactory.GetRootComparer()), 
            new GenericTypeComparer<System.Numerics.Quaternion>(RootComparerFactory.GetRootComparer()), 
            new GenericTypeComparer<System.Numerics.Plane>(RootComparerFactory.GetRootComparer()), 
        }
    };

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;

        // The engine keeps a reference to the default config, so mutating that instance would
        // change every later plain comparison.
        compareLogic = new CompareLogic(defaultComparisonConfig);
    }

    public ComparisonResult Compare(object left, object right)
    {
        try
        {
            return compareLogic.Compare(left, right);
        }
        catch (Exception)
        {
            // An unlimited line length keeps the serialized dumps below from being cut.
            var log = Logger.WithMaxLineLength(int.MaxValue);
            // Serializing may itself throw; catching it here keeps the original comparison
            // exception as the one rethrown.
            try
            {
                log.Warn($"Failed to compare left({left.GetType()})[{left}] with right({right.GetType()})[{right}");
                log.Warn("Right serialized: '\n" + configSerializer.Serialize(right));
                log.Warn("Left serialized: '\n" + configSerializer.Serialize(left));
            }
            catch (Exception ex)
            {
                log.Warn("Failed to serialize left and right", ex);
            }
            throw;
        }
    }

    public ComparisonResult Compare(object left, object right, Action<ComparisonConfig> customizeConfigAction)
    {
        ComparisonResult retval;
        try
        {
            // Cloning keeps the caller's changes out of the shared defaults used by the plain
            // overload.
            var config = defaultComparisonConfig.DeepClone();
            customizeConfigAction(config);
            retval = new CompareLogic(config).Compare(left, right);
        }
        catch (Exception e)
        {
            Logger.Error($"Failed to compare left({left.GetType()})[{left}] with right({right.GetType()})[{right}", e);
            throw;
        }

        return retval;
    }
}
