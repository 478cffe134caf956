/*
 * Wraps a deep object-graph comparison library with one default configuration. That configuration
 * matches doubles and decimals within 0.01, stops after 255 differences, skips members marked with
 * the ignore attribute and all static members, and compares listed System.Numerics types with
 * their own Equals. The two-argument Compare reuses a single comparer built in the constructor,
 * while the overload taking a callback clones the defaults first. Both overloads log details of a
 * failed comparison and then rethrow the original exception.
 */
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
    private readonly ComparisonConfig config = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = [typeof(ComparisonIgnoreAttribute)],
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers =
        [
            new ExactTypeComparer<System.Numerics.Vector2>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Vector3>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Vector4>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.BigInteger>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Quaternion>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<System.Numerics.Plane>(RootComparerFactory.GetRootComparer())
        ]
    };

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        compareLogic = new CompareLogic(config);
    }

    public ComparisonResult Compare(object first, object second)
    {
        try
        {
            return compareLogic.Compare(first, second);
        }
        catch (Exception)
        {
            // Lifting the line-length limit keeps long serialized dumps of the objects from being
            // cut off in the log.
            var fluentLog = Log.WithMaxLineLength(int.MaxValue);
            // This nested try keeps an error while describing the inputs, such as a serializer
            // failure, from replacing the comparison exception that is rethrown below.
            try
            {
                fluentLog.Warn($"Compare failed, type1: {first.GetType()}, value1:{first}, type2: {second.GetType()}, value2:{second}");
                fluentLog.Warn("Object 1 serialized: " + configSerializer.Serialize(first));
                fluentLog.Warn("Object 2 serialized: " + configSerializer.Serialize(second));
            }
            catch (Exception inner)
            {
                fluentLog.Warn("Failed to serialized sources", inner);
            }

            // A bare throw keeps the original exception and its stack trace for the caller.
            throw;
        }
    }

    public ComparisonResult Compare(object first, object second, Action<ComparisonConfig> configure)
    {
        try
        {
            ComparisonResult result;
            // Cloning keeps the callback's changes local: setting MaxDifferences to 1 here leaves
            // the shared config, and every later call, at 255.
            ComparisonConfig cfg = config.DeepClone();
            configure(cfg);
            var comparer = new CompareLogic(cfg);
            result = comparer.Compare(first, second);
            return result;
        }
        catch (Exception arg)
        {
            IFluentLog fluentLog = Log;
            fluentLog.Error($"source1 type: {first.GetType()}, source1 value: {first}, source2 type: {second.GetType()}, source2 value: {second}", arg);
            throw;
        }
    }

}
