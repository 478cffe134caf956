/*
 * Compares two object graphs with CompareNETObjects using one shared tolerance configuration, and
 * when a comparison throws it logs both objects and their serialized form before rethrowing. The
 * two-argument Compare reuses the single CompareLogic built in the constructor. The overload
 * taking a config callback applies the callback to a deep clone of the shared configuration and
 * builds a new CompareLogic from it, so a caller's changes stay local to that call.
 */
using System;
using System.Buffers;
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

        private readonly IConfigSerializer serializer;
        
        private readonly CompareLogic compareLogic;
        /// <summary>
        /// Doubles and decimals that differ by no more than 0.01 count as equal, comparison stops
        /// after 255 differences, and static members and members marked with
        /// ComparisonIgnoreAttribute are skipped.
        /// </summary>
        private readonly ComparisonConfig comparisonConfig = new ComparisonConfig
        {
            DoublePrecision = 0.01,
            MaxDifferences = 255,
            AttributesToIgnore =
            {
                typeof(ComparisonIgnoreAttribute)
            },
            CompareStaticFields = false,
            CompareStaticProperties = false,
            DecimalPrecision = 0.01m,
            CustomComparers =
            {
                new GenericTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
                new GenericTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
                new GenericTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
                new GenericTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
                new GenericTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
                new GenericTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
                new GenericTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
                new GenericTypeComparer<Plane>(RootComparerFactory.GetRootComparer()),
            }
        };

        public ComparisonService(
            IConfigSerializer serializer)
        {
            this.serializer = serializer;
            this.compareLogic = new CompareLogic(comparisonConfig);
        }

        public ComparisonResult Compare(object expected, object actual)
        {
            try
            {
                return compareLogic.Compare(expected, actual);
            }
            catch (Exception)
            {
                // Unlimited line length keeps the full serialized objects in the log.
                var logger = Log.WithMaxLineLength(int.MaxValue);
                // Logging is wrapped on its own so that a failure to format or serialize the
                // objects, such as GetType on a null argument, is logged instead of replacing the
                // original exception.
                try
                {
                    logger.Warn($"Different objects: '{expected.GetType()}':{expected} compared to '{actual.GetType()}':{actual}");
                    logger.Warn($"Expected: {serializer.Serialize(expected)}");
                    logger.Warn($"Actual: {serializer.Serialize(actual)}");
                }
                catch (Exception exc)
                {
                    logger.Warn($"Failed to compare objects", exc);
                }
                
                // Rethrows the comparison exception with its stack trace intact.
                throw;
            }
        }

        public ComparisonResult Compare(object expected, object actual, Action<ComparisonConfig> configConsumer)
        {
            Lazy<ComparisonConfig> localConfig = new Lazy<ComparisonConfig>(() =>
            {
                // The callback edits the clone, so the shared configuration is never changed.
                var config = comparisonConfig.DeepClone();
                configConsumer(config);
                return config;
            });
            try
            {
                // A new CompareLogic is needed because this configuration differs from the shared
                // one.
                var localCompareLogic = new CompareLogic(localConfig.Value);
                return localCompareLogic.Compare(expected, actual);
            }
            catch (Exception e)
            {
                Log.Error($"Different objects: '{expected.GetType()}':{expected} compared to '{actual.GetType()}':{actual}", e);
                throw;
            }
        }
    }
}
