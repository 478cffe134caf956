/*
 * Finds the differences between two objects of any type with CompareNetObjects. It uses fixed
 * defaults: a 0.01 tolerance for doubles and decimals, at most 255 reported differences, and no
 * static members. Members marked with ComparisonIgnoreAttribute are skipped, and custom comparers
 * handle vector, matrix, quaternion, plane and big-integer types. One CompareLogic built from
 * these defaults serves plain calls, while the overload taking a config action works on its own
 * copy. Both paths log the failing inputs and rethrow.
 */
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace TordaLor.Services;
/// <summary>
/// Will compare 2 classes of the same type and return the differences. 
/// The 2 classes DO NOT have to implement IComparable. 
/// </summary>
internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Logger = typeof(ComparisonService).PrepareLogger();

    private readonly IConfigSerializer serializer;
    private readonly CompareLogic compareLogic;
    /// <summary>
    /// Shared template for every comparison; the 0.01 tolerances mean, for example, 1.004 and 1.012
    /// compare equal because they differ by only 0.008.
    /// </summary>
    private readonly ComparisonConfig defaultConfigs = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type> { typeof(ComparisonIgnoreAttribute) },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01M,
        CustomComparers = new List<BaseTypeComparer>()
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
        // Built once and reused by every call to the two-argument Compare.
        compareLogic = new CompareLogic(defaultConfigs);
    }

    /// <summary>
    /// Compares two references to an object by their public field and properties (including inherited ones)
    /// </summary>    
    public ComparisonResult Compare(object left, object right)
    {
        try
        {
            return compareLogic.Compare(left, right);
        }
        catch (Exception)
        {
            var log = Logger.WithMaxLineLength(int.MaxValue);
            // Logging can fail on its own, for example when serialization throws or an argument is
            // null, so it is guarded to keep the original exception the one that escapes.
            try
            {
                log.Warn($"Comparison attempt between two records({left.GetType()}:{left} and {right.GetType()}:{right}");

                log.Warn($"Left record: {serializer.Serialize(left)}");
                log.Warn($"Right record: {serializer.Serialize(right)}");
            }
            catch (Exception exception)
            {
                log.Warn("Failed to log comparison conflict", exception);
            }
            // Rethrows the original comparison exception with its stack trace intact, after the
            // inputs have been logged.
            throw;
        }
    }

    /// <summary>
    /// Compares two references to an object by their public field and properties (including inherited ones)
    /// </summary>    
    public ComparisonResult Compare(object left, object right, Action<ComparisonConfig> alternateConfig)
    {
        try
        {
            // Works on a deep copy so the caller's changes never reach defaultConfigs, which the
            // shared compareLogic was built from.
            var config = defaultConfigs.DeepClone();
            alternateConfig(config);

            // A fresh CompareLogic per call makes the adjusted settings apply only to this
            // comparison.
            var result = new CompareLogic(config).Compare(left, right);
            return result;
        }
        catch (Exception e)
        {
            Logger.Error($"Failed to compare objects by using config,\n\tleft: ({left.GetType()}){left}, \n\tright: ({right.GetType()}){right}", e);
            throw;
        }
    }
}
