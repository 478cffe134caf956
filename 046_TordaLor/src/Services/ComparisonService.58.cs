/*
 * Compares two objects with CompareNetObjects using one shared configuration: doubles and decimals
 * match within 0.01, up to 255 differences are collected, members marked with
 * ComparisonIgnoreAttribute and static members are skipped, and System.Numerics types and
 * BigInteger get generic comparers. The plain overload reuses one CompareLogic built in the
 * constructor. The overload taking a callback applies the caller's changes to a deep copy of the
 * configuration. Both overloads log the inputs on failure and rethrow.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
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
    /// With a precision of 0.01, doubles 1.000 and 1.009 count as equal, while 1.00 and 1.02
    /// differ.
    /// </summary>
    private readonly ComparisonConfig comparisonConfig = new ComparisonConfig
    {
        DoublePrecision = 0.01, MaxDifferences = 255,
        AttributesToIgnore = new List<Type> { typeof(ComparisonIgnoreAttribute) }, CompareStaticFields = false,
        CompareStaticProperties = false, DecimalPrecision = (decimal)0.01,
        CustomComparers = new List<BaseTypeComparer>
        {
            new GenericTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()), //2
            new GenericTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()), //3
            new GenericTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()), //3x2
            new GenericTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()), //4x4
            new GenericTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()), //4
            new GenericTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()), //big integer
            new GenericTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()), //quaternion
            new GenericTypeComparer<Plane>(RootComparerFactory.GetRootComparer()) //plane
        }
    };

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        // This CompareLogic is built once from the shared configuration and reused by every plain
        // Compare call.
        compareLogic = new(comparisonConfig);
    }

    public ComparisonResult Compare(object first, object second)
    {
        try
        {
            return compareLogic.Compare(first, second);
        }
        catch (Exception)
        {
            // Lifting the line length limit keeps long object dumps and serialized data whole in
            // the log.
            var log = Log.WithMaxLineLength(int.MaxValue);
            // Logging has its own try, so a failure while formatting or serializing the inputs is
            // only logged and does not replace the comparison exception.
            try
            {
                log.Warn($"Failed to compare objects:" +
                         $"\n\tLeft: {first.GetType()} = {first}" +
                         $"\n\tRight: {second.GetType()} = {second}");
                log.Warn("Right object:" +
                         $"\n\tDebug data: {configSerializer.Serialize(first)}");
                log.Warn("Left object:" +
                         $"\n\tDebug data: {configSerializer.Serialize(second)}");
            }
            catch (Exception e)
            {
                log.Warn("Failed to log debug data of compared objects", e);
            }
            // A bare throw rethrows the original comparison exception with its stack trace intact.
            throw;
        }
    }

    public ComparisonResult Compare(object first, object second, Action<ComparisonConfig> configure)
    {
        try
        {
            // The callback edits a copy, so changes such as a higher MaxDifferences do not reach
            // the shared comparisonConfig used by later calls.
            var config = comparisonConfig.DeepClone();
            configure(config);
            CompareLogic logic = new(config);
            return logic.Compare(first, second);
        }
        catch (Exception ex)
        {
            // This catch also covers exceptions thrown by the configure callback, and it logs at
            // error level without serializing the inputs.
            Log.Error($"Failed to compare objects:\n\tLeft: {first.GetType()} = {first}\n\tRight: {second.GetType()} = {second}", ex);
            throw;
        }
    }
}
