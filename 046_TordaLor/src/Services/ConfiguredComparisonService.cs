/*
 * Compares two object graphs with CompareNetObjects under one fixed set of rules. The two-argument
 * Compare reuses a single CompareLogic built in the constructor. The overload taking a callback
 * copies the base config, lets the caller adjust the copy and compares with a new CompareLogic.
 * Both overloads log the failing operands and rethrow the original exception.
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

namespace TordaLor.Services
{
    internal sealed class ConfiguredComparisonService : IComparisonService
    {
        private static readonly IFluentLog Log = typeof(ConfiguredComparisonService).PrepareLogger();
        private readonly IConfigSerializer configSerializer;

        /// <summary>
        /// Doubles and decimals within 0.01 count as equal, reporting stops at 255 differences, and
        /// members marked ComparisonIgnoreAttribute and static fields and properties are skipped.
        /// The listed System.Numerics types get their own registered comparers.
        /// </summary>
        private readonly ComparisonConfig config = new ComparisonConfig
        {
            DoublePrecision = 0.01,
            MaxDifferences = 255,
            AttributesToIgnore = new List<Type> { typeof(ComparisonIgnoreAttribute) },
            CompareStaticFields = false,
            CompareStaticProperties = false,
            DecimalPrecision = 0.01M,
            CustomComparers = new List<BaseTypeComparer>
            {
                new TypeEqualityComparer<Vector2>(RootComparerFactory.GetRootComparer()),
                new TypeEqualityComparer<Vector3>(RootComparerFactory.GetRootComparer()),
                new TypeEqualityComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
                new TypeEqualityComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
                new TypeEqualityComparer<Vector4>(RootComparerFactory.GetRootComparer()),
                new TypeEqualityComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
                new TypeEqualityComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
                new TypeEqualityComparer<Plane>(RootComparerFactory.GetRootComparer())
            }
        };

        private readonly CompareLogic compareLogic;

        public ConfiguredComparisonService(
            IConfigSerializer configSerializer)
        {
            this.configSerializer = configSerializer;
            // Field initializers run before this body, so config is already filled in here.
            this.compareLogic = new CompareLogic(config);
        }

        public ComparisonResult Compare(object a, object b)
        {
            try
            {
                return compareLogic.Compare(a, b);
            }
            catch (Exception)
            {
                // An unlimited line length keeps the serialized objects below from being cut short
                // in the log.
                var log = Log.WithMaxLineLength(int.MaxValue);
                // This inner try keeps a serialization failure from replacing the comparison
                // exception that throw rethrows.
                try
                {
                    log.Warn($"Failed to compare {a.GetType()} = {a} with {b.GetType()} = {b}");
                    log.Warn("First object: " + configSerializer.Serialize(a));
                    log.Warn("Second object: " + configSerializer.Serialize(b));
                }
                catch (Exception ex2)
                {
                    log.Warn("Failed to serialize comparison distance object", ex2);
                }

                throw;
            }
        }

        public ComparisonResult Compare(object a, object b, Action<ComparisonConfig> config)
        {
            try
            {
                // The deep copy lets the callback change settings without affecting the shared
                // config that compareLogic uses.
                var localConfig = this.config.DeepClone();
                config(localConfig);

                return new CompareLogic(localConfig).Compare(a, b);
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to compare {a.GetType()} = {a} with {b.GetType()} = {b}", ex);
                throw;
            }
        }
    }
}
