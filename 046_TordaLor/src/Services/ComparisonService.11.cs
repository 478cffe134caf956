/*
 * Wraps CompareNetObjects deep comparison with one shared configuration: doubles and decimals
 * compare within 0.01, at most 255 differences are collected, members marked
 * ComparisonIgnoreAttribute and static members are skipped, and System.Numerics types get custom
 * comparers. The plain Compare reuses the CompareLogic built once in the constructor. The callback
 * overload works on a private deep copy of that configuration. On any failure both overloads log
 * details of the inputs and rethrow the original exception.
 */
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using System;
using Force.DeepCloner;
using TordaLor.Logging;
using TordaLor.Modularity;
using System.Numerics;
using System.Runtime.CompilerServices;
using TordaLor.Scaffolding;
#pragma warning disable CS0659

namespace TordaLor.Services
{
    internal sealed class ComparisonService : IComparisonService
    {
        private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();

        private readonly IConfigSerializer configSerializer;
        private readonly CompareLogic compareLogic;

        /// <summary>
        /// Base settings for every comparison; the callback overload deep-clones this object, so
        /// changes made there never alter it.
        /// </summary>
        private readonly ComparisonConfig compareConfig = new()
        {
            DoublePrecision = 0.01,
            MaxDifferences = 255,
            AttributesToIgnore = new List<Type>() {typeof(ComparisonIgnoreAttribute)},
            CompareStaticFields = false,
            CompareStaticProperties = false,

            DecimalPrecision = 0.01M,
            CustomComparers = new List<BaseTypeComparer>()
            {
                new NumericTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
                new NumericTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
                new NumericTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
                new NumericTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
                new NumericTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
                new NumericTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
                new NumericTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
                new NumericTypeComparer<Plane>(RootComparerFactory.GetRootComparer()),
            }
        };

        public ComparisonService(IConfigSerializer configSerializer)
        {
            this.configSerializer = configSerializer;
            // Built once and reused by each call to the two-argument Compare.
            compareLogic = new CompareLogic(compareConfig);
        }

        public ComparisonResult Compare(object expectedObject, object actualObject)
        {
            try
            {
                return compareLogic.Compare(expectedObject, actualObject);
            }
            catch (Exception ex)
            {
                var bulkLogger = Log.WithMaxLineLength();
                // This inner try keeps a failure while building debug text, such as the serializer
                // throwing on an input, from replacing the original comparison exception.
                try
                {
                    bulkLogger.Warn($"Failed to compare exected: {expectedObject.GetType()} {expectedObject}, actual: {actualObject.GetType()} {actualObject}");
                    bulkLogger.Warn($"Serialized expectedObject: {configSerializer.Serialize(expectedObject)}");
                    bulkLogger.Warn($"Serialized actualObject: {configSerializer.Serialize(actualObject)}");
                }
                catch (Exception e)
                {
                    bulkLogger.Warn("Failed to prepare debug info", e);
                }

                // A bare throw rethrows the caught exception with its original stack trace.
                throw;
            }
        }

        public ComparisonResult Compare(object expectedObject, object actualObject, Action<ComparisonConfig> comparisonConfigurationCallback)
        {
            try
            {
                // The clone lets the callback change settings for this call only; the cost is a
                // new CompareLogic on every call.
                var config = compareConfig.DeepClone();
                comparisonConfigurationCallback(config);
                var dynamicComparisonLogic = new CompareLogic(config);
                return dynamicComparisonLogic.Compare(expectedObject, actualObject);
            }
            catch (Exception ex)
            {
                // Unlike the other overload, this logs at error level with the exception attached,
                // and it does not log serialized forms.
                Log.Error($"Failed to compare exected: {expectedObject.GetType()} {expectedObject}, actual: {actualObject.GetType()} {actualObject}", ex);
                throw;
            }
        }
    }
}
