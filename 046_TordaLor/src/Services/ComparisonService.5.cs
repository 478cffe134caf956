/*
 * Compares two object graphs through a CompareLogic built from one shared configuration. In that
 * configuration, doubles and decimals within 0.01 count as equal, at most 255 differences are
 * collected, static members and members marked ComparisonIgnoreAttribute are skipped, and eight
 * System.Numerics types get custom comparers. When a comparison throws, the failure is logged with
 * both objects' types, values and serialized forms, and the exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.CompilerServices;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using Newtonsoft.Json;
using TordaLor.Logging;
using TordaLor.Modularity;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly TordaLor.Logging.IFluentLog Log = TordaLor.Scaffolding.TypeExtensions.PrepareLogger(typeof(TordaLor.Services.ComparisonService), (TordaLor.Logging.LogLevel?)null);
    private readonly TordaLor.Modularity.IConfigSerializer configSerializer;

    private readonly KellermanSoftware.CompareNetObjects.CompareLogic compareLogic;

    /// <summary>
    /// The override path deep-clones this instead of editing it, so per-call changes never reach
    /// the default logic. With a precision of 0.01, for example, 1.004 and 1.0 compare as equal.
    /// </summary>
    private readonly KellermanSoftware.CompareNetObjects.ComparisonConfig comparisonConfig = new KellermanSoftware.CompareNetObjects.ComparisonConfig
    {
        DoublePrecision = 0.01, MaxDifferences = 255, AttributesToIgnore = new global::System.Collections.Generic.List<System.Type>
        {
            typeof(TordaLor.Modularity.ComparisonIgnoreAttribute)
        }, CompareStaticFields = false, CompareStaticProperties = false, DecimalPrecision = (decimal)0.01, CustomComparers = new global::System.Collections.Generic.List<KellermanSoftware.CompareNetObjects.TypeComparers.BaseTypeComparer>
        {
            new TordaLor.Services.GenericEqualityComparer<System.Numerics.Vector2>(RootComparerFactory.GetRootComparer()), new TordaLor.Services.GenericEqualityComparer<System.Numerics.Vector3>(RootComparerFactory.GetRootComparer()), new TordaLor.Services.GenericEqualityComparer<System.Numerics.Matrix3x2>(RootComparerFactory.GetRootComparer()), new TordaLor.Services.GenericEqualityComparer<System.Numerics.Matrix4x4>(RootComparerFactory.GetRootComparer()), new TordaLor.Services.GenericEqualityComparer<System.Numerics.Vector4>(RootComparerFactory.GetRootComparer()), new TordaLor.Services.GenericEqualityComparer<System.Numerics.BigInteger>(RootComparerFactory.GetRootComparer()), new TordaLor.Services.GenericEqualityComparer<System.Numerics.Quaternion>(RootComparerFactory.GetRootComparer()), new TordaLor.Services.GenericEqualityComparer<System.Numerics.Plane>(RootComparerFactory.GetRootComparer())
        }
    };

    public ComparisonService(
        IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        // Built once from the shared configuration and reused by every call to the two-argument
        // Compare.
        compareLogic = new CompareLogic(comparisonConfig);
    }
    
    public ComparisonResult Compare(object expected, object actual)
    {
        try
        {
            return compareLogic.Compare(expected, actual);
        }
        catch (Exception)
        {
            // Takes int.MaxValue as the maximum line length, since the messages below carry whole
            // serialized objects.
            var log = Log.WithMaxLineLength(int.MaxValue);
            try
            {
                log.Warn($"Failed to compare objects, beginning manual comparison, expected {expected.GetType()}: {expected}, actual {actual.GetType()}: {actual}");
                // Serialized output shows full contents where ToString may give only a type name.
                // A failure while logging lands in the inner catch, so the original exception
                // still propagates.
                log.Warn($"Actual serialized: {configSerializer.Serialize(actual)}");
                log.Warn($"Expected serialized: {configSerializer.Serialize(expected)}");
            }
            catch (Exception e)
            {
                log.Warn($"Failed to manually compare objects", e);
            }
            // Rethrows the original comparison exception with its stack trace intact.
            throw;
        }
    }

    public ComparisonResult Compare(object expected, object actual, Action<ComparisonConfig> action)
    {
        try
        {
            // Cloned on each call so the caller's action cannot alter the shared configuration.
            // Building a new CompareLogic every time costs more than the two-argument overload.
            var configOverride = comparisonConfig.DeepClone();
            action(configOverride);
            var overrideLogic = new CompareLogic(configOverride);
            return overrideLogic.Compare(expected, actual);
        }
        catch (Exception e)
        {
            var log = Log;
            log.Error($"Failed to compare objects of type {expected.GetType()}:{expected} and {actual.GetType()}:{actual}", e);
            throw;
        }
    }
}
