/*
 * Compares two object graphs with CompareNetObjects and returns the differences found. One shared
 * config treats doubles and decimals within 0.01 as equal, stops after 255 differences, skips
 * static members and members marked with ComparisonIgnoreAttribute, and adds GenericComparer
 * entries for several System.Numerics types. The two-argument Compare reuses a CompareLogic built
 * once; the callback overload clones the config first. A failed comparison is logged, then
 * rethrown.
 */
using System;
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
    /// With 0.01 precision, 1.004 and 1.012 compare equal because they differ by only 0.008.
    /// </summary>
    private readonly ComparisonConfig comparisonConfig = new ComparisonConfig
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new System.Collections.Generic.List<Type>() { typeof(ComparisonIgnoreAttribute) },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = (decimal)0.01,
        CustomComparers = new System.Collections.Generic.List<BaseTypeComparer>
        {
            new GenericComparer<System.Numerics.Vector2>(RootComparerFactory.GetRootComparer()),
            new GenericComparer<System.Numerics.Vector3>(RootComparerFactory.GetRootComparer()),
            new GenericComparer<System.Numerics.Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new GenericComparer<System.Numerics.Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new GenericComparer<System.Numerics.Vector4>(RootComparerFactory.GetRootComparer()),
            new GenericComparer<System.Numerics.BigInteger>(RootComparerFactory.GetRootComparer()),
            new GenericComparer<System.Numerics.Quaternion>(RootComparerFactory.GetRootComparer()),
            new GenericComparer<System.Numerics.Plane>(RootComparerFactory.GetRootComparer()),
        }
    };

    public ComparisonService(IConfigSerializer serializer)
    {
        configSerializer = serializer;
        // Built once in the constructor and reused by every two-argument Compare call.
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
            var log = Log.WithMaxLineLength(int.MaxValue);
            try
            {
                log.Warn($"Failed to compare objects of types {first.GetType()}, o: {first} and {second.GetType()}, o: {second}");

                // Serialization has its own try, so a serializer failure is only logged and the
                // comparison exception is still rethrown below.
                log.Warn("Old object:\n" + configSerializer.Serialize(first));
                log.Warn("New object:\n" + configSerializer.Serialize(second));
            }
            catch (Exception ex)
            {
                log.Warn("Failed to serialize objects", ex);
            }

            // A bare throw keeps the original stack trace.
            throw;
        }
    }

    public ComparisonResult Compare(object first, object second, Action<ComparisonConfig> configure)
    {
        var b = default(ComparisonResult);
        ComparisonConfig config;
        try
        {
            // The deep clone lets configure change nested lists such as CustomComparers without
            // touching the shared config used by the other overload.
            config = comparisonConfig.DeepClone();
            configure(config);
            b = new CompareLogic(config).Compare(first, second);
        }
        catch (Exception ex)
        {
            Log.Error($"Failed to compare objects of types {first.GetType()}, o: {first} and {second.GetType()}, o: {second}", ex);
            throw;
        }

        // b is always assigned by this point, because every failure in the try is rethrown; the !
        // only silences the nullable warning.
        return b!;
    }
}
