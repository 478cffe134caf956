/*
 * Compares two object graphs with CompareNetObjects and returns the comparison result. One
 * overload reuses a single comparer built from a fixed default config; the other builds a fresh
 * comparer from a deep copy of that config as adjusted by the caller. The defaults allow 0.01
 * tolerance on doubles and decimals, skip static members and members marked with the ignore
 * attribute, and compare the listed vector, matrix and big-integer types by equality. Both
 * overloads log the inputs on failure and then rethrow.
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

namespace TordaLor.Services
{
    internal sealed class ComparisonService : IComparisonService
    {
        private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();

        private readonly IConfigSerializer configSerializer;
        private readonly CompareLogic comparer;

        /// <summary>
        /// The cached comparer uses this config, and the second overload clones it, so editing it
        /// changes both paths.
        /// </summary>
        private readonly ComparisonConfig defaultConfig = new()
        {
            DoublePrecision = 0.01,
            MaxDifferences = 255,
            AttributesToIgnore = new List<Type> { typeof(ComparisonIgnoreAttribute) },
            CompareStaticFields = false,
            CompareStaticProperties = false,
            DecimalPrecision = 0.01m,
            CustomComparers = new List<BaseTypeComparer>
            {
                new EqualityTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<Plane>(RootComparerFactory.GetRootComparer()),
            },
        };
        
        public ComparisonService(IConfigSerializer configSerializer)
        {
            this.configSerializer = configSerializer;
            // Built once and reused by every default-config comparison.
            comparer = new CompareLogic(defaultConfig);
        }

        public ComparisonResult Compare(object expected, object actual)
        {
            try
            {
                return comparer.Compare(expected, actual);
            }
            catch (Exception)
            {
                var log = Log.WithMaxLineLength(int.MaxValue);
                // This inner try keeps a failure while formatting or serializing the values from
                // replacing the original exception, which the bare throw below rethrows with its
                // stack trace.
                try
                {
                    log.Warn($"Could not compare {expected.GetType()}({expected}) with {actual.GetType()}({actual})");
                    log.Warn("Expected value:\n" + configSerializer.Serialize(expected));
                    log.Warn("Actual value:\n" + configSerializer.Serialize(actual));
                }
                catch (Exception ex)
                {
                    log.Warn($"Could not print deserialized expected and actual values", ex);
                }

                throw;
            }
        }

        public ComparisonResult Compare(object expected, object actual, Action<ComparisonConfig> configConfigure)
        {
            try
            {
                // Cloning keeps the caller's edits private, so setting MaxDifferences to 1 here
                // leaves the shared config at 255.
                var configToUse = defaultConfig.DeepClone();
                configConfigure(configToUse);
                var comparerToUse = new CompareLogic(configToUse);
                var result = comparerToUse.Compare(expected, actual);
                return result;
            }
            catch (Exception e)
            {
                // This catch also covers exceptions thrown by cloning and by the caller's config
                // action.
                Log.Error($"Could not compare {expected.GetType()}({expected}) with {actual.GetType()}({actual})", e);
                throw;
            }
        }
    }
}
