/*
 * Compares two object graphs with CompareNetObjects under one shared configuration and returns the
 * library's result. The plain overload reuses a single CompareLogic built in the constructor. The
 * overload taking a builder copies that configuration so each call can adjust it. On any
 * comparison failure both overloads log the two objects and rethrow.
 */
using System;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System.Numerics;
using Force.DeepCloner;
using TordaLor.Modularity;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger(null);

    private readonly IConfigSerializer serializer;
    private readonly CompareLogic ComparisionLogic;

    /// <summary>
    /// Doubles and decimals within 0.01 of each other, e.g. 2.000 and 2.005, count as equal;
    /// statics and members marked with ComparisonIgnoreAttribute are skipped.
    /// </summary>
    private readonly ComparisonConfig cfg = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = { typeof(ComparisonIgnoreAttribute) },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01M,
        CustomComparers =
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

    public ComparisonService(IConfigSerializer serializer)
    {
        this.serializer = serializer;
        
        // Built once, so every call of the two-argument Compare shares these settings.
        ComparisionLogic = new CompareLogic(cfg);
    }
    
    public ComparisonResult Compare(object item, object other)
    {
        try
        {
            return ComparisionLogic.Compare(item, other);
        }
        catch (Exception)
        {
            // Unlimited line length keeps the serialized dumps below from being cut off.
            var log = Log.WithMaxLineLength(int.MaxValue);
            // Logging gets its own try so a failure to serialize cannot replace the original
            // comparison exception.
            try
            {
                log.Warn($"Failed to compare object: ({item.GetType()}){item}, ({other.GetType()}){other}");
                log.Warn("Item: " + serializer.Serialize(item));
                log.Warn("Other: " + serializer.Serialize(other));
            }
            catch (Exception ex)
            {
                log.Warn("Failed to serialize", ex);
            }

            // A bare throw rethrows the original exception with its stack trace intact.
            throw;
        }
    }

    public ComparisonResult Compare(object item, object other, Action<ComparisonConfig> configBuilder)
    {
        try
        {
            // Deep copy so changes made by configBuilder never reach the shared configuration.
            var cfg = this.cfg.DeepClone();
            configBuilder(cfg);
            var logic = new CompareLogic(cfg);
            return logic.Compare(item, other);
        }
        catch (Exception e)
        {
            Log.Error($"Failed to compare object: ({item.GetType()}){item}, ({other.GetType()}){other}", e);
            throw;
        }
    }
}
