/*
 * Deep-compares two object graphs with CompareNetObjects, using one shared configuration that
 * allows 0.01 differences in double and decimal values, skips members marked with
 * ComparisonIgnoreAttribute and all static members, and stops after 255 differences. The
 * two-argument Compare reuses a single CompareLogic built in the constructor. The overload with a
 * callback deep-clones the shared configuration, so its changes apply only to that call. Both
 * overloads log the two inputs when comparison throws, then rethrow.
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
        /// Each listed System.Numerics type and BigInteger gets its own ExactTypeComparer, and both
        /// overloads start from this configuration.
        /// </summary>
        private readonly ComparisonConfig comparisonConfig = new()
        {
            DoublePrecision = 0.01,
            MaxDifferences = 255,
            AttributesToIgnore = new List<Type>
            {
                typeof(ComparisonIgnoreAttribute),
            },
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
                new ExactTypeComparer<Plane>(RootComparerFactory.GetRootComparer()),
            }
        };

        public ComparisonService(IConfigSerializer configSerializer)
        {
            this.configSerializer = configSerializer;
            // Built once here and reused by every call of the two-argument Compare.
            comparer = new CompareLogic(comparisonConfig);
        }

        public ComparisonResult Compare(object left, object right)
        {
            try
            {
                return comparer.Compare(left, right);
            }
            catch (Exception)
            {
                var logger = Log.WithMaxLineLength(int.MaxValue);
                // Logging has its own try because GetType on a null argument or Serialize can
                // throw. Such a failure is logged and swallowed, so the rethrow below still raises
                // the comparison exception.
                try
                {
                    logger.Warn($"Comparison failure, flat object: type: {left.GetType()} value: {left}, other: type: {right.GetType()} value: {right}");
                    logger.Warn($"Comparison failure, left serialized:\n{configSerializer.Serialize(left)}");
                    logger.Warn($"Comparison failure, right serialized:\n{configSerializer.Serialize(right)}");
                }
                catch (Exception ex)
                {
                    logger.Warn("Comparison failure, logging failed", ex);
                }
                // A bare throw keeps the original exception and its stack trace.
                throw;
            }
        }

        public ComparisonResult Compare(object left, object right, Action<ComparisonConfig> configure)
        {
            try
            {
                // Cloning keeps the configure callback's edits off the shared config, at the cost
                // of a new CompareLogic on every call.
                var cfgClone = comparisonConfig.DeepClone();
                configure(cfgClone);
                var result = new CompareLogic(cfgClone).Compare(left, right);
                return result;
            }
            catch (Exception e)
            {
                // This catch also covers exceptions from DeepClone and the configure callback,
                // which are logged and rethrown the same way.
                Log.Error($"Error comparing left object type {left.GetType()} value {left} vs right object type {right.GetType()} value {right}", e);
                throw;
            }
        }
    }
}
