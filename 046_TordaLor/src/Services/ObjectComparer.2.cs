/*
 * Compares two object graphs with the CompareNetObjects library under one shared configuration and
 * returns the library's ComparisonResult. The two-argument overload reuses a CompareLogic built at
 * construction. The overload taking a modifier clones that configuration for each call. Both
 * overloads log their inputs on failure and rethrow.
 */
using System;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using System.Collections.Generic;
using System.Numerics;
using JetBrains.Annotations;

namespace TordaLor.Services
{
    internal sealed class ObjectComparer : IComparisonService
    {
        private static readonly IFluentLog Log = typeof(ObjectComparer).PrepareLogger();

        /// <summary>
        /// Shared base settings: static members are skipped, and decimals and doubles within 0.01
        /// count as equal (1.004 matches 1.0). Reporting stops after 255 differences, members
        /// marked ComparisonIgnoreAttribute are skipped, and the listed System.Numerics types and
        /// BigInteger get their own comparers.
        /// </summary>
        private readonly ComparisonConfig ComparisonConfig = new()
        {
            CompareStaticFields = false,
            CompareStaticProperties = false,
            DecimalPrecision = 0.01M,
            DoublePrecision = 0.01,
            MaxDifferences = byte.MaxValue,
            AttributesToIgnore = new List<Type> { typeof(ComparisonIgnoreAttribute) },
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
        private readonly IConfigSerializer configSerializer;
        private readonly CompareLogic compareLogic;
        
        public ObjectComparer(IConfigSerializer configSerializer)
        {
            this.configSerializer = configSerializer;
            // Built once here and reused by every two-argument Compare call.
            compareLogic = new CompareLogic(ComparisonConfig);
        }
        
        public ComparisonResult Compare([CanBeNull] object obj1, [CanBeNull] object obj2)
        {
            try
            {
                return compareLogic.Compare(obj1, obj2);
            }
            catch (Exception e)
            {
                // Lifts the line-length cap so that large serialized objects are logged whole.
                var log = Log.WithMaxLineLength(int.MaxValue);
                // Serializing the same graph may throw too; that failure is only logged, so the
                // original exception still propagates.
                try
                {
                    log.Warn($"[{obj1?.GetType()}] {obj1}, [{obj2?.GetType()}] {obj2}");
                    log.Warn("Left object: " + configSerializer.Serialize(obj1));
                    log.Warn("Right object: " + configSerializer.Serialize(obj2));
                }
                catch (Exception inner)
                {
                    log.Warn("Failed to serialize", inner);
                }

                // Rethrows the original exception with its stack trace intact.
                throw;
            }
        }

        public ComparisonResult Compare([CanBeNull] object obj1, [CanBeNull] object obj2, Action<ComparisonConfig> configModifier)
        {
            try
            {
                // Cloning keeps the modifier's changes out of the shared ComparisonConfig used by
                // the other overload.
                var tempConfig = ComparisonConfig.DeepClone();
                configModifier.Invoke(tempConfig);

                return new CompareLogic(tempConfig).Compare(obj1, obj2);
            }
            catch (Exception e)
            {
                // Failures in cloning or in the modifier land here as well as comparison errors.
                Log.Error($"[{obj1?.GetType()}] {obj1}, [{obj2?.GetType()}] {obj2}", e);
                throw;
            }
        }
    }
}
