/*
 * Deep comparison of two object graphs using CompareNetObjects with one shared default setup:
 * doubles and decimals within 0.01, at most 255 differences, members marked with
 * ComparisonIgnoreAttribute skipped, static fields and properties ignored, and the listed numeric
 * types handled by ExactTypeComparer. The two-argument Compare reuses one CompareLogic built in
 * the constructor. The overload that takes overrides deep-clones the defaults, lets the caller
 * edit the clone and builds a fresh CompareLogic, so the shared setup stays unchanged. Failures
 * are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Modularity;
using System.Numerics;
using Force.DeepCloner;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class ComparisonService : IComparisonService
    {
        private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();

        private readonly IConfigSerializer configSerializer;
        /// <summary>
        /// Built once from defaultConfig and reused by every two-argument Compare call.
        /// </summary>
        private readonly CompareLogic compareLogic;

        /// <summary>
        ///  For more information, see XML documentation on each setting.
        /// </summary>
        private readonly ComparisonConfig defaultConfig = new()
        {
            DoublePrecision = 0.01,
            MaxDifferences = 255,
            AttributesToIgnore = new List<Type>
            {
                typeof(ComparisonIgnoreAttribute)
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
            }
        };

        public ComparisonService(
            IConfigSerializer configSerializer)
        {
            this.configSerializer = configSerializer;
            // Field initializers run before the constructor body, so defaultConfig is already
            // filled in here.
            compareLogic = new CompareLogic(defaultConfig);
        }

        public ComparisonResult Compare(object expected, object actual)
        {
            try
            {
                return compareLogic.Compare(expected, actual);
            }
            catch (Exception)
            {
                // Unlimited line length keeps the long object dumps below from being cut.
                var logVerbose = Log.WithMaxLineLength(int.MaxValue);
                // The inner try keeps a failure in ToString or serialization from replacing the
                // original comparison exception.
                try
                {
                    logVerbose.Warn($"Error while comparing objects: {expected.GetType()}\n{expected}\n to {actual.GetType()}\n{actual}");
                    logVerbose.Warn("Found different instance, differences:\n" + configSerializer.Serialize(expected));
                    logVerbose.Warn("Expected instance variables:\n" + configSerializer.Serialize(actual));
                }
                catch (Exception e)
                {
                    logVerbose.Warn("Failed to perform expensive actions", e);
                }

                // A bare throw rethrows the original exception with its stack trace.
                throw;
            }
        }

        public ComparisonResult Compare(object expected, object actual, Action<ComparisonConfig> overrideConfig)
        {
            try
            {
                // Overrides go onto a clone so they never alter defaultConfig, which compareLogic
                // also uses.
                var configClone = defaultConfig.DeepClone();
                ComparisonResult result;
                
                overrideConfig(configClone);
                // A new CompareLogic per call, so one caller's overrides never reach another's
                // comparison.
                result = new CompareLogic(configClone).Compare(expected, actual);
                return result;
            }
            catch (Exception e)
            {
                Log.Error($"Error while comparing objects: {expected.GetType()}\n{expected}\n to {actual.GetType()}\n{actual}", e);
                throw;
            }
        }
    }
}
