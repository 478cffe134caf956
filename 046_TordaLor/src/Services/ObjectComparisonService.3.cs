/*
 * Deep-compares two object graphs with CompareNetObjects using one shared configuration. That
 * configuration tolerates small floating-point and decimal differences, stops after 255
 * differences, skips static members and members marked with ComparisonIgnoreAttribute, and adds
 * comparers for System.Numerics types. The two-argument Compare reuses one prebuilt CompareLogic.
 * The overload with a setup callback builds a fresh CompareLogic from a per-call copy of the
 * configuration. Both log the inputs when comparison throws and then rethrow.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Force.DeepCloner;
using JetBrains.Annotations;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ObjectComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ObjectComparisonService).PrepareLogger();
    private readonly IConfigSerializer configSerializer;

    private readonly ComparisonConfig comparisonConfig;
    private readonly CompareLogic compareLogic;

    public ObjectComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;

        // A precision of 0.01 means that doubles such as 1.000 and 1.005, which differ by 0.005,
        // are reported as equal.
        comparisonConfig = new ComparisonConfig
        {
            DoublePrecision = 0.01,
            MaxDifferences = 255,
            AttributesToIgnore = new List<Type> { typeof(ComparisonIgnoreAttribute) },
            CompareStaticFields = false,
            CompareStaticProperties = false,
            DecimalPrecision = 0.01m,
            CustomComparers = new List<BaseTypeComparer>
            {
                new NumericTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
                new NumericTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
                new NumericTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
                new NumericTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
                new NumericTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
                new NumericTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
                new NumericTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
                new NumericTypeComparer<Plane>(RootComparerFactory.GetRootComparer())
            }
        };
        compareLogic = new CompareLogic(comparisonConfig);
    }

    public ComparisonResult Compare(object? left, object? right)
    {
        try
        {
            // The null-forgiving operator only silences the nullable warning, and a null left is
            // passed through unchanged.
            return compareLogic.Compare(left!, right);
        }
        catch (Exception)
        {
            var log = Log.WithMaxLineLength(int.MaxValue);
            // Serialization gets its own try so that a serializer failure is only logged; the
            // throw below then rethrows the original comparison exception with its stack trace.
            try
            {
                log.Warn($"Failed to compare objects\n\tleft: {left?.GetType()}\n{left}\n\tright: {right?.GetType()}\n{right}");
                log.Warn($"Failed to compare objects\njson left: {configSerializer.Serialize(left)}");
                log.Warn($"Failed to compare objects\njson right: {configSerializer.Serialize(right)}");
            }
            catch (Exception e)
            {
                log.Warn("Found error while attempting to serialize objects to json", e);
            }

            throw;
        }
    }

    public ComparisonResult Compare(object? left, object? right, [InstantHandle] Action<ComparisonConfig> setupConfig)
    {
        ComparisonResult? result = default;
        ComparisonConfig config;
        try
        {
            // The shared configuration is cloned so that changes made by setupConfig affect only
            // this call and never the comparisons made by the other overload.
            config = this.comparisonConfig.DeepClone();
            setupConfig(config);
            result = new CompareLogic(config).Compare(left!, right);
        }
        catch (Exception e)
        {
            Log.Error($"Failed to compare objects :\n\tleft: {left?.GetType()}\n\t{left}\n\tright: {right?.GetType()}\n\t{right}", e);
            throw;
        }

        // This line is reached only when the try completed, because the catch always rethrows, so
        // result is set here.
        return result!;
    }
}
