/*
 * Compares two object graphs with CompareNetObjects using one shared configuration. The
 * configuration allows a 0.01 tolerance on doubles and decimals, skips members marked with
 * ComparisonIgnoreAttribute, stops after 255 differences and ignores static fields and properties.
 * The two-argument overload reuses a single CompareLogic built in the constructor. The overload
 * that takes a callback applies it to a deep copy of the configuration, so the shared settings
 * stay unchanged. Both overloads log the failing inputs and rethrow the original exception.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using TordaLor.Services;
using TordaLor.Logging;
using System.Numerics;

namespace TordaLor.Services
{
    internal sealed class ComparisonService : IComparisonService
    {
        private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
        private readonly IConfigSerializer configSerializer;
        private readonly CompareLogic compareLogic;
        /// <summary>
        /// The GenericEqualityTypeComparer entries make the listed System.Numerics types compare as
        /// whole values through equality, rather than member by member.
        /// </summary>
        private readonly ComparisonConfig config = new ComparisonConfig
        {
            DoublePrecision = 0.01,
            AttributesToIgnore = new List<Type> { typeof(ComparisonIgnoreAttribute) },
            MaxDifferences = 255,
            CompareStaticFields = false,
            CompareStaticProperties = false,
            DecimalPrecision = 0.01m,
            CustomComparers = new List<BaseTypeComparer>
            {
                new GenericEqualityTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()), 
                new GenericEqualityTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
                new GenericEqualityTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
                new GenericEqualityTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
                new GenericEqualityTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
                new GenericEqualityTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
                new GenericEqualityTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
                new GenericEqualityTypeComparer<Plane>(RootComparerFactory.GetRootComparer()),
            },
        };

        public ComparisonService(IConfigSerializer configSerializer)
        {
            this.configSerializer = configSerializer;
            // This instance is built once from the shared config and reused by every two-argument
            // Compare call.
            this.compareLogic = new CompareLogic(config);
        }

        public ComparisonResult Compare(object expected, object actual)
        {
            try
            {
                return this.compareLogic.Compare(expected, actual);
            }
            catch (Exception)
            {
                // The dumps below are logged with the line length limit raised to int.MaxValue.
                var fluentLog = Log.WithMaxLineLength(int.MaxValue);
                // This logging has its own try block, so a failure while serializing is only
                // logged, and the bare throw still rethrows the comparison exception with its
                // stack trace.
                try
                {
                    fluentLog.Warn($"Failed to compare {expected.GetType()}({expected}) and {actual.GetType()}({actual}");
                    fluentLog.Warn("Expected:\n" + this.configSerializer.Serialize(expected));
                    fluentLog.Warn("Actual:\n" + this.configSerializer.Serialize(actual));
                }
                catch (Exception ex)
                {
                    fluentLog.Warn("Failed to print serialized", ex);
                }
                throw;
            }
        }

        public ComparisonResult Compare(object expected, object actual, Action<ComparisonConfig> customConfig)
        {
            try
            {
                // Each call deep-copies the config and builds a new CompareLogic, so the
                // callback's changes affect only this call.
                var clonedConfig = config.DeepClone();
                customConfig(clonedConfig);
                return new CompareLogic(clonedConfig).Compare(expected, actual);
            }
            catch (Exception e)
            {
                Log.Error($"Failed to compare {expected.GetType()}({expected}) and {actual.GetType()}({actual}", e);
                throw;
            }
        }
    }
}
