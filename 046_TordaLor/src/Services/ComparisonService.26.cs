/*
 * Deep-compares two objects with CompareNetObjects under one shared configuration: double and
 * decimal values get a 0.01 tolerance, and members marked with ComparisonIgnoreAttribute are
 * skipped. The two-argument overload reuses one comparer built in the constructor. The overload
 * taking a callback lets the caller adjust a deep copy of the configuration and builds a new
 * comparer for that call. When comparison throws, both overloads log the operands and rethrow the
 * original exception.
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
        private readonly CompareLogic comparator;
        /// <summary>
        /// Stops after 255 differences, treats double and decimal values within 0.01 of each other
        /// as equal, and leaves static fields and properties out.
        /// </summary>
        private readonly ComparisonConfig comparisonConfig = new ComparisonConfig
        {
            DoublePrecision = 0.01,
            MaxDifferences = 255,
            AttributesToIgnore = new List<Type> { typeof(ComparisonIgnoreAttribute) },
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

        public ComparisonService(IConfigSerializer configSerializer)
        {
            this.configSerializer = configSerializer;
            // Built once from the shared configuration and reused by every call to the
            // two-argument Compare.
            comparator = new CompareLogic(comparisonConfig);
        }

        public ComparisonResult Compare(object x, object? y)
        {
            try
            {
                return comparator.Compare(x, y);
            }
            catch (Exception)
            {
                // Raises the logger's line-length limit to int.MaxValue for the object dumps
                // below.
                var fluentLog = Log.WithMaxLineLength(int.MaxValue);
                // Failures here, such as serializing an operand or calling GetType on a null y,
                // are swallowed so that the rethrow below still raises the comparison's own
                // exception.
                try
                {
                    fluentLog.Warn($"Exception during comparison (X type: {x.GetType()}, val: {x}), (Y type: {y.GetType()}, val: {y}");
                    fluentLog.Warn("X object JSON: " + configSerializer.Serialize(x));
                    fluentLog.Warn("Y object JSON: " + configSerializer.Serialize(y));
                }
                catch (Exception ex)
                {
                    fluentLog.Warn("Exception during logging, no worries", ex);
                }

                throw;
            }
        }

        public ComparisonResult Compare(object x, object? y, Action<ComparisonConfig> configuration)
        {
            try
            {
                // Working on a copy keeps the callback's changes out of the shared configuration
                // and the cached comparer.
                var configCopy = comparisonConfig.DeepClone();
                configuration(configCopy);
                var comparatorCopy = new CompareLogic(configCopy);

                return comparatorCopy.Compare(x ,y);
            }
            catch (Exception e)
            {
                Log.Error($"Exception during comparison, X type: {x.GetType()}, val: {x}, Y type: {y.GetType()}, val: {y}", e);
                throw;
            }
        }
    }
}
