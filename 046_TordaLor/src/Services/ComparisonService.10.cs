/*
 * Compares two object graphs with CompareNetObjects under one shared configuration and returns its
 * result. The two-argument path reuses a CompareLogic built once in the constructor. The overload
 * taking a callback instead clones the configuration, lets the caller adjust the copy and builds a
 * one-off CompareLogic. On failure, both paths log details and rethrow the original exception.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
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
        private readonly IConfigSerializer configSerializer;
        private readonly CompareLogic compareLogic;
        /// <summary>
        /// Shared defaults: doubles and decimals within 0.01 count as equal (1.004 and 1.012
        /// match), and at most 255 differences are gathered. Static members and members marked
        /// ComparisonIgnoreAttribute are skipped, and each listed System.Numerics type gets an
        /// ExactTypeComparer over the root comparer.
        /// </summary>
        private readonly ComparisonConfig comparisonConfig = new ComparisonConfig
        {
            DoublePrecision = 0.01,
            MaxDifferences = 255,
            AttributesToIgnore = new List<Type>
            {
                typeof(ComparisonIgnoreAttribute),
            },
            CompareStaticFields = false,
            CompareStaticProperties = false,
            DecimalPrecision = 0.01m,
            CustomComparers = new List<BaseTypeComparer>
            {
                new ExactTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
                new ExactTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
                new ExactTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
                new ExactTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
                new ExactTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
                new ExactTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
                new ExactTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
                new ExactTypeComparer<Plane>(RootComparerFactory.GetRootComparer()),
            },
        };

        public ComparisonService(IConfigSerializer configSerializer)
        {
            this.configSerializer = configSerializer;
            // Built once and reused by the two-argument Compare; the callback overload never uses
            // it.
            compareLogic = new CompareLogic(comparisonConfig);
        }

        private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();

        public ComparisonResult Compare(object first, object second)
        {
            try
            {
                return compareLogic.Compare(first, second);
            }
            catch (Exception e)
            {
                var logger = Log.WithMaxLineLength(int.MaxValue);
                // Diagnostics sit in their own try, so a failure while describing or serializing
                // is only logged and the comparison exception still propagates.
                try
                {
                    logger.Warn($"Unable to compare objects of types {first.GetType()} ({first}) and {second.GetType()} ({second})");
                    logger.Warn("Object A: " + configSerializer.Serialize(first));
                    logger.Warn("Object B: " + configSerializer.Serialize(second));
                }
                catch (Exception ex)
                {
                    logger.Warn("Unable to serialize objects", ex);
                }

                // A bare throw keeps the original exception and stack trace.
                throw;
            }
        }

        public ComparisonResult Compare(object first, object second, Action<ComparisonConfig> configure)
        {
            try
            {
                // The deep clone keeps the callback's changes out of the shared config that the
                // reused CompareLogic was built from.
                var config = comparisonConfig.DeepClone();
                configure(config);
                // Each call builds a fresh CompareLogic.
                return new CompareLogic(config).Compare(first, second);
            }
            catch (Exception ex)
            {
                Log.Error(
                    $"Comparison failed for types A: {first.GetType()}({first}) / B: {second.GetType()}({second})",
                    ex);
                throw;
            }
        }
    }
}
