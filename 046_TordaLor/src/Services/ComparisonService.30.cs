/*
 * Compares two object graphs with CompareNetObjects and returns its ComparisonResult. The plain
 * overload reuses one CompareLogic built in the constructor, while the other deep-clones the
 * shared configuration, lets the caller alter the copy and builds a CompareLogic for that call.
 * Both log the operands on failure and rethrow.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using Force.DeepCloner;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();

    private readonly IConfigSerializer configSerializer;

    private readonly CompareLogic compareLogic;

    /// <summary>
    /// Numbers within 0.01 count as equal and reporting stops after 255 differences. Members marked
    /// with ComparisonIgnoreAttribute and all static members are skipped, and the listed
    /// System.Numerics types go to their own comparers.
    /// </summary>
    private readonly ComparisonConfig comparisonConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type> {typeof(ComparisonIgnoreAttribute)},
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01M,
        CustomComparers = new List<BaseTypeComparer>
        {
            new ExactTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new ExactTypeComparer<Plane>(RootComparerFactory.GetRootComparer())
        }
    };

    public ComparisonService(IConfigSerializer serializer)
    {
        configSerializer = serializer;
        // Built once and shared by every call to the two-argument Compare.
        compareLogic = new CompareLogic(comparisonConfig);
    }

    public ComparisonResult Compare(object lhs, object rhs)
    {
        try
        {
            return compareLogic.Compare(lhs, rhs);
        }
        catch (Exception)
        {
            // The line length is raised to int.MaxValue so the dumped operands and JSON are logged
            // in full.
            var fl = Log.WithMaxLineLength(int.MaxValue);
            // Dumping can fail itself, for example on a null operand. The inner catch logs that
            // failure so the original exception still propagates.
            try
            {
                fl.Warn($"LHS ({lhs.GetType()}): {lhs}, RHS ({rhs.GetType()}): {rhs}");
                fl.Warn(string.Concat("LHS(Json): ", configSerializer.Serialize(lhs)));
                fl.Warn(string.Concat("RHS(Json): ", configSerializer.Serialize(rhs)));
            }
            catch (Exception ex)
            {
                fl.Warn("Failed to produce a nice error log", ex);
            }
            throw;
        }
    }

    public ComparisonResult Compare(object lhs, object rhs, Action<ComparisonConfig> configCustomizer)
    {
        ComparisonResult result;
        try
        {
            // Cloning keeps the customizer's changes out of the shared configuration and the
            // reused CompareLogic.
            var customizedConfig = comparisonConfig.DeepClone();
            configCustomizer(customizedConfig);
            var comparisonInstance = new CompareLogic(customizedConfig);
            result = comparisonInstance.Compare(lhs, rhs);
        }
        catch (Exception e)
        {
            Log.Error($"Failed to compare      LHS {lhs.GetType()} {lhs}, RHS {rhs.GetType()} {rhs}", e);
            throw;
        }

        return result;
    }
}
