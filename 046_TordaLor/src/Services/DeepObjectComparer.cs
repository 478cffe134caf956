/*
 * Compares two object graphs deeply with CompareNetObjects under one shared default configuration
 * and returns the library's ComparisonResult. The two-argument overload reuses a single
 * CompareLogic built in the constructor. The overload taking a callback clones the defaults so
 * each call can adjust its own copy. On a comparison failure both overloads log the object types
 * and values, then rethrow the original exception.
 */
using System;
using System.Numerics;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class DeepObjectComparer : IComparisonService
{
    private static readonly IFluentLog Log = typeof(DeepObjectComparer).PrepareLogger();
    private readonly IConfigSerializer SerializerService;
    private readonly CompareLogic compareLogic;
    /// <summary>
    /// Shared defaults: double and decimal values within 0.01 of each other count as equal, so
    /// 1.000 and 1.005 match, and reporting stops after 255 differences. Members marked with
    /// ComparisonIgnoreAttribute are skipped, as are static fields and properties.
    /// </summary>
    private readonly ComparisonConfig defaultConfig = new()
    {
        DoublePrecision = 1e-2,
        MaxDifferences = 255,
        AttributesToIgnore =
        {
            typeof(ComparisonIgnoreAttribute)
        },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 1e-2M,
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

    public DeepObjectComparer(IConfigSerializer serializerService)
    {
        SerializerService = serializerService;
        compareLogic = new CompareLogic(defaultConfig);
    }

    public ComparisonResult Compare(object expectedObject, object actualObject)
    {
        try
        {
            return compareLogic.Compare(expectedObject, actualObject);
        }
        catch (Exception)
        {
            // Lifts the line-length cap so the full object dumps below are written out.
            var log = Log.WithMaxLineLength(int.MaxValue);
            try
            {
                log.Warn($"Failed to compare objects, expected: ({expectedObject.GetType()}) {expectedObject}, actual: ({actualObject.GetType()}) {actualObject}");
                log.Warn(@"SERIALIZED EXPECTED: " + SerializerService.Serialize(expectedObject));
                log.Warn(@"SERIALIZED ACTUAL: " + SerializerService.Serialize(actualObject));
            }
            catch (Exception serializeException)
            {
                // A serializer failure must not hide the comparison error, so it is only logged
                // and the original exception is still rethrown below.
                log.Warn("Failed to compare properties serializing objects", serializeException);
            }

            throw;
        }
    }

    public ComparisonResult Compare(object expectedObject, object actualObject, Action<ComparisonConfig> action)
    {
        try
        {
            // Cloning keeps the callback's changes out of defaultConfig, which the shared
            // compareLogic also uses.
            var config = defaultConfig.DeepClone();
            action(config);
            return new CompareLogic(config).Compare(expectedObject, actualObject);
        }
        catch (System.Exception e)
        {
            Log.Error($"Failed to compare objects, expected: ({expectedObject.GetType()}) {expectedObject}, actual: ({actualObject.GetType()}) {actualObject}", e);
            throw;
        }
    }
}
