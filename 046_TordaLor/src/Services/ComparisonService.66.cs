/*
 * Compares two object graphs with the CompareNetObjects library under one shared configuration,
 * and also provides a cancellable sleep. The two-argument Compare reuses a single CompareLogic
 * built in the constructor. The overload that takes a configure callback deep-clones that
 * configuration, so each call's changes stay local to it. Both overloads log the operand types and
 * values when comparison throws, then rethrow the original exception. SleepProvider blocks on the
 * cancellation token's wait handle, so cancelling ends a sleep early without throwing.
 */
using System;
using System.Threading;
using Force.DeepCloner;
using TordaLor.Logging;

namespace TordaLor.Services
{
    internal sealed class ComparisonService : IComparisonService
    {
        private readonly TordaLor.Modularity.IConfigSerializer configSerializer;
        private readonly global::KellermanSoftware.CompareNetObjects.CompareLogic compareLogic;

        /// <summary>
        /// Shared settings: at most 255 differences are collected, members marked with
        /// ComparisonIgnoreAttribute and all static fields and properties are skipped, and doubles
        /// and decimals within 0.01 count as equal, so 1.004 and 1.012 match.
        /// </summary>
        private readonly global::KellermanSoftware.CompareNetObjects.ComparisonConfig comparisonConfig = new global::KellermanSoftware.CompareNetObjects.ComparisonConfig
        {
            MaxDifferences = (int)byte.MaxValue,
            AttributesToIgnore = new global::System.Collections.Generic.List<global::System.Type>
            {
                typeof(global::TordaLor.Modularity.ComparisonIgnoreAttribute)
            },
            CompareStaticFields = false,
            CompareStaticProperties = false,
            DoublePrecision = 0.01,
            DecimalPrecision = 0.01m,
            CustomComparers = new global::System.Collections.Generic.List<global::KellermanSoftware.CompareNetObjects.TypeComparers.BaseTypeComparer>
            {
                // Each of the eight System.Numerics types listed gets an EqualityTypeComparer,
                // each built on the library's root comparer.
                new EqualityTypeComparer<global::System.Numerics.Vector2> ((global::KellermanSoftware.CompareNetObjects.RootComparer)global::KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<global::System.Numerics.Vector3> ((global::KellermanSoftware.CompareNetObjects.RootComparer)global::KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<global::System.Numerics.Matrix3x2> ((global::KellermanSoftware.CompareNetObjects.RootComparer)global::KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<global::System.Numerics.Matrix4x4> ((global::KellermanSoftware.CompareNetObjects.RootComparer)global::KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<global::System.Numerics.Vector4> ((global::KellermanSoftware.CompareNetObjects.RootComparer)global::KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<global::System.Numerics.BigInteger> ((global::KellermanSoftware.CompareNetObjects.RootComparer)global::KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<global::System.Numerics.Quaternion> ((global::KellermanSoftware.CompareNetObjects.RootComparer)global::KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer()),
                new EqualityTypeComparer<global::System.Numerics.Plane> ((global::KellermanSoftware.CompareNetObjects.RootComparer)global::KellermanSoftware.CompareNetObjects.RootComparerFactory.GetRootComparer())
            }
        };

        public ComparisonService(TordaLor.Modularity.IConfigSerializer configSerializer)
        {
            this.configSerializer = configSerializer;
            // Built once from the shared configuration and reused by every two-argument Compare
            // call.
            this.compareLogic = new global::KellermanSoftware.CompareNetObjects.CompareLogic(this.comparisonConfig);
        }

        public global::KellermanSoftware.CompareNetObjects.ComparisonResult Compare(object first, object second)
        {
            try
            {
                return this.compareLogic.Compare(first, second);
            }
            catch (Exception ex)
            {
                // The warnings below go through a logger whose maximum line length is set to
                // int.MaxValue.
                global::TordaLor.Logging.IFluentLog log = Log.WithMaxLineLength(new int?(int.MaxValue));
                // Logging is wrapped so that a failure here, such as Serialize throwing, is logged
                // on its own and does not replace the original exception.
                try
                {
                    global::TordaLor.Logging.IFluentLog fluentLog = log;
                    string message = $"{TextLookup.GetString(21213)}{first.GetType()}{TextLookup.GetString(21025)}{first}{TextLookup.GetString(18742)}{second.GetType()}{TextLookup.GetString(21025)}{second}";
                    fluentLog.Warn(message);
                    log.Warn(TextLookup.GetString(18700) + this.configSerializer.Serialize(first));
                    log.Warn(TextLookup.GetString(16534) + this.configSerializer.Serialize(second));
                }
                catch (Exception ex1)
                {
                    log.Warn(TextLookup.GetString(16595), ex1);
                }

                // Rethrows the comparison exception with its original stack trace, after whatever
                // logging succeeded.
                throw;
            }
        }

        public global::KellermanSoftware.CompareNetObjects.ComparisonResult Compare(object first, object second, Action<global::KellermanSoftware.CompareNetObjects.ComparisonConfig> configure)
        {
            global::KellermanSoftware.CompareNetObjects.ComparisonResult comparisonResult;
            
            try
            {
                // The deep copy keeps the callback's changes out of the shared configuration and
                // the cached compareLogic, at the cost of building a new CompareLogic on every
                // call.
                global::KellermanSoftware.CompareNetObjects.ComparisonConfig config = this.comparisonConfig.DeepClone<global::KellermanSoftware.CompareNetObjects.ComparisonConfig>();

                configure(config);

                comparisonResult = new global::KellermanSoftware.CompareNetObjects.CompareLogic(config)
                    .Compare(first, second);
            }
            catch (Exception ex)
            {
                global::TordaLor.Logging.IFluentLog log = Log;
                string message = $"{TextLookup.GetString(16493)}{first.GetType()}{TextLookup.GetString(16790)}{first}{TextLookup.GetString(16858)}{second.GetType()}{TextLookup.GetString(16790)}{second}";
                
                // Unlike the other overload, the failure is logged once at error level with the
                // exception attached and without serialized dumps.
                log.Error(message, ex);

                throw;
            }
            
            return comparisonResult;
        }

        private static readonly TordaLor.Logging.IFluentLog Log = global::TordaLor.Scaffolding.TypeExtensions.PrepareLogger(typeof(ComparisonService), (string)null);
    }

    internal sealed class SleepProvider : global::TordaLor.Services.ISleepProvider
    {
        /// <summary>
        /// WaitOne returns as soon as the token is cancelled, so the sleep ends early. Its result
        /// is ignored and no OperationCanceledException is thrown. With the default token the full
        /// timeout always elapses.
        /// </summary>
        public void Sleep(TimeSpan timeout, CancellationToken cancellationToken = default) => cancellationToken.WaitHandle.WaitOne(timeout);

        /// <summary>
        /// The double is truncated toward zero, so 2.9 sleeps 2 ms. A value of -1 becomes
        /// Timeout.Infinite, which waits until cancellation, or forever with the default token.
        /// </summary>
        public void Sleep(double millisecondsTimeout, CancellationToken cancellationToken = default) => cancellationToken.WaitHandle.WaitOne((int)millisecondsTimeout);
    }
}
