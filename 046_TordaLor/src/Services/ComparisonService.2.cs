/*
 * Performs deep object comparisons through one shared comparison configuration. The plain overload
 * reuses a single prebuilt comparer. The configurable overload deep-clones the shared
 * configuration per call, so caller tweaks never leak into other comparisons. Both overloads log
 * the operand types on failure and rethrow.
 */
using System;
using System.Numerics;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using Force.DeepCloner;

namespace TordaLor.Services
{
    internal sealed class ComparisonService : IComparisonService
    {
        private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
        
        /// <summary>
        /// Static fields and properties are skipped, as are members marked with the ignore
        /// attribute. The listed numeric types compare through their own equality. Decimals and
        /// doubles within 0.01 count as equal, so 1.004 and 1.012 match. Comparison stops after 255
        /// differences.
        /// </summary>
        private readonly ComparisonConfig comparisonConfig = new()
        {
            CompareStaticFields = false,
            CompareStaticProperties = false,
            AttributesToIgnore = { typeof(ComparisonIgnoreAttribute) },
            CustomComparers =
            {
                new EquatableTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
                new EquatableTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
                new EquatableTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
                new EquatableTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
                new EquatableTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
                new EquatableTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
                new EquatableTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
                new EquatableTypeComparer<Plane>(RootComparerFactory.GetRootComparer())
            },
            DecimalPrecision = 0.01m,
            DoublePrecision = 0.01,
            MaxDifferences = 255
        };

        private readonly CompareLogic compareLogic;

        public ComparisonService(IConfigSerializer configSerializer)
        {
            // Built once from the shared configuration and reused by every plain comparison.
            compareLogic = new CompareLogic(comparisonConfig);
        }

        public ComparisonResult Compare(object obj1, object? obj2)
        {
            try
            {
                return compareLogic.Compare(obj1, obj2);
            }
            catch (Exception e)
            {
                Log.Warn($"Exception while comparing two objects of types {(obj1?.GetType().FullName ?? "n/a")} & {obj2?.GetType().FullName ?? "n/a"}, comparison type {e.GetType().FullName} | ");
                // A bare rethrow keeps the original stack trace after logging.
                throw;
            }
        }

        public ComparisonResult Compare(object obj1, object? obj2, Action<ComparisonConfig> configure)
        {
            try
            {
                // Cloning first means the callback below edits only this call's copy, never the
                // shared configuration.
                var comparisonConfig = this.comparisonConfig.DeepClone();
                ComparisonResult result = default;
                configure(comparisonConfig);
                // A new comparer is required because the cached one is bound to the unmodified
                // configuration.
                result = new CompareLogic(comparisonConfig).Compare(obj1, obj2);
                return result;
            }
            catch (Exception e)
            {
                // This overload logs at error level, while the plain overload logs as a warning.
                Log.Error($"Exception while comparing two objects of types {(obj1?.GetType().FullName ?? "n/a")} & {obj2?.GetType().FullName ?? "n/a"}, comparison type {e.GetType().FullName} | ");
                throw;
            }
        }
    }
}
