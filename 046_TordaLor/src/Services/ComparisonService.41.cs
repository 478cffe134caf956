/*
 * Compares two object graphs with the CompareNetObjects library under one shared configuration.
 * The configuration is built once in the constructor and backs a reused CompareLogic for the plain
 * overload. The other overload works on a deep clone that the caller can adjust. If comparison
 * throws, both overloads log the inputs and rethrow the original exception.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.CompilerServices;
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
        private readonly ComparisonConfig config;
        private readonly CompareLogic compareLogic;

        public ComparisonService(
            IConfigSerializer configSerializer)
        {
            this.configSerializer = configSerializer;
            // Doubles and decimals within 0.01 of each other count as equal, so 1.004 and 1.012
            // match. Reporting stops after 255 differences, and members marked with
            // ComparisonIgnoreAttribute are skipped.
            config = new ComparisonConfig
            {
                DoublePrecision = 1e-2, MaxDifferences = 255,
                AttributesToIgnore = new List<Type> { typeof(ComparisonIgnoreAttribute) },
                CompareStaticFields = false, CompareStaticProperties = false, DecimalPrecision = 0.01m,
                CustomComparers = new List<BaseTypeComparer>
                {
                    new EqualityTypeComparer<Vector2>(KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer()),
                    new EqualityTypeComparer<Vector3>(KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer()),
                    new EqualityTypeComparer<Matrix3x2>(KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer()),
                    new EqualityTypeComparer<Matrix4x4>(KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer()),
                    new EqualityTypeComparer<Vector4>(KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer()),
                    new EqualityTypeComparer<BigInteger>(KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer()),
                    new EqualityTypeComparer<Quaternion>(KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer()),
                    new EqualityTypeComparer<Plane>(KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer()),
                }
            };
            // Built once and shared by every call to the two-argument Compare.
            compareLogic = new CompareLogic(config);
        }

        public ComparisonResult Compare(object expected, object actual)
        {
            try
            {
                return compareLogic.Compare(expected, actual);
            }
            catch (Exception)
            {
                // The line-length limit is raised to int.MaxValue so the long serialized dumps
                // below are logged in full.
                var log = Log.WithMaxLineLength(int.MaxValue);
                // The inner try means a failure while printing or serializing the inputs is only
                // logged as a warning. The comparison error is still what gets rethrown.
                try
                {
                    log.Warn($"Failure to compare objects, expected: {expected.GetType()}'{expected}', actual: {actual.GetType()}'{actual}'");
                    log.Warn("Expected: " + configSerializer.Serialize(expected));
                    log.Warn("Actual: " + configSerializer.Serialize(actual));
                }
                catch (Exception exception)
                {
                    log.Warn("Failure to print object", exception);
                }
                // A bare throw rethrows the original comparison exception with its stack trace.
                throw;
            }
        }

        public ComparisonResult Compare(
            object expected,
            object actual,
            Action<ComparisonConfig> setupConfig)
        {
            try
            {
                // Cloning keeps the caller's setupConfig changes out of the shared config that the
                // two-argument overload uses.
                var internalComparisonConfig = config.DeepClone();
                setupConfig(internalComparisonConfig);
                // Each call builds its own CompareLogic from the adjusted clone.
                return new CompareLogic(internalComparisonConfig).Compare(expected, actual);
            }
            catch (Exception e)
            {
                Log.Error($"Failure to compare objects, expected: {expected.GetType()}'{expected}', actual: {actual.GetType()}'{actual}'", e);
                throw;
            }
        }
    }
}
