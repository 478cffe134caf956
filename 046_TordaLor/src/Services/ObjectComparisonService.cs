/*
 * Compares two object graphs with CompareNetObjects under one shared configuration covering
 * numeric tolerances, a cap on differences, an ignore attribute and comparers for eight
 * System.Numerics types. The two-argument Compare reuses a CompareLogic built once in the
 * constructor. The three-argument Compare deep-clones the shared configuration, lets the caller
 * adjust the copy and builds a fresh CompareLogic for that call. On failure, both overloads log
 * the operands and rethrow.
 */
using System;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;

namespace TordaLor.Services;

internal sealed class ObjectComparisonService : IComparisonService
{
    private readonly TordaLor.Modularity.IConfigSerializer configSerializer;
    private readonly KellermanSoftware.CompareNetObjects.CompareLogic compareLogic;
    /// <summary>
    /// Field initializers run before the constructor body, so this exists when compareLogic is
    /// built from it.
    /// </summary>
    private readonly KellermanSoftware.CompareNetObjects.ComparisonConfig comparisonConfig = new global::KellermanSoftware.CompareNetObjects.ComparisonConfig
    {
        // Doubles and decimals within 0.01 count as equal, e.g. 1.000 and 1.005 match while 1.00
        // and 1.02 differ.
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new System.Collections.Generic.List<System.Type> { typeof(global::TordaLor.Modularity.ComparisonIgnoreAttribute) },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01M,
        CustomComparers = new System.Collections.Generic.List<KellermanSoftware.CompareNetObjects.TypeComparers.BaseTypeComparer>
        {
            new global::TordaLor.Services.TypedValueComparer<global::System.Numerics.Vector2>(global::KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer()),
            new global::TordaLor.Services.TypedValueComparer<global::System.Numerics.Vector3>(global::KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer()),
            new global::TordaLor.Services.TypedValueComparer<global::System.Numerics.Matrix3x2>(global::KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer()),
            new global::TordaLor.Services.TypedValueComparer<global::System.Numerics.Matrix4x4>(global::KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer()),
            new global::TordaLor.Services.TypedValueComparer<global::System.Numerics.Vector4>(global::KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer()),
            new global::TordaLor.Services.TypedValueComparer<global::System.Numerics.BigInteger>(global::KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer()),
            new global::TordaLor.Services.TypedValueComparer<global::System.Numerics.Quaternion>(global::KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer()),
            new global::TordaLor.Services.TypedValueComparer<global::System.Numerics.Plane>(global::KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer())
        }
    };
    public ObjectComparisonService(TordaLor.Modularity.IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        compareLogic = new KellermanSoftware.CompareNetObjects.CompareLogic(comparisonConfig);
    }
    public KellermanSoftware.CompareNetObjects.ComparisonResult Compare(object first, object second)
    {
        try
        {
            return compareLogic.Compare(first, second);
        }
        catch (Exception)
        {
            // The logger gets int.MaxValue as its maximum line length because the object dumps
            // below can be long.
            var log = Log.WithMaxLineLength(int.MaxValue);
            try
            {
                // If first or second is null, GetType throws here and the inner catch logs that
                // error instead.
                log.Warn($"{ResourceStrings.GetString(6695)}{first.GetType()}{ResourceStrings.GetString(6730)}{first}{ResourceStrings.GetString(6246)}{second.GetType()}{ResourceStrings.GetString(6730)}{second}");
                log.Warn(ResourceStrings.GetString(1942) + configSerializer.Serialize(first));
                log.Warn(ResourceStrings.GetString(1474) + configSerializer.Serialize(second));
            }
            catch (Exception e)
            {
                log.Warn(ResourceStrings.GetString(1394), e);
            }
            // A bare throw rethrows the comparison error with its stack trace, not any error
            // raised while logging.
            throw;
        }
    }
    public KellermanSoftware.CompareNetObjects.ComparisonResult Compare(object first, object second, System.Action<ComparisonConfig> configure)
    {
        KellermanSoftware.CompareNetObjects.ComparisonResult result;
        try
        {
            // Cloning keeps the caller's changes off the shared config, e.g. setting
            // MaxDifferences to 1 here leaves the two-argument path at 255.
            var config = comparisonConfig.DeepClone();
            configure(config);
            result = new KellermanSoftware.CompareNetObjects.CompareLogic(config).Compare(first, second);
        }
        catch (Exception e)
        {
            // Errors from cloning, from the caller's configure callback or from the comparison
            // itself all reach this handler.
            Log.Error($"{ResourceStrings.GetString(3545)}{first.GetType()}{ResourceStrings.GetString(3343)}{first}{ResourceStrings.GetString(3443)}{second.GetType()}{ResourceStrings.GetString(3343)}{second}", e);
            throw;
        }
        return result;
    }
    private static readonly TordaLor.Logging.IFluentLog Log = TordaLor.Scaffolding.TypeExtensions.PrepareLogger(typeof(global::TordaLor.Services.ObjectComparisonService));
}
