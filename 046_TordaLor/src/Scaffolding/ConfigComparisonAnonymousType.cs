/*
 * Bundles a config, a previous config and a comparison result into one immutable value. The
 * constructor stores each value once, and afterwards the values are only read. Equals, GetHashCode
 * and ToString all walk the three fields in declaration order, which keeps equality and hashing
 * consistent with each other.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;

namespace TordaLor.Scaffolding
{
    internal sealed class ConfigComparisonAnonymousType<TConfig, TPreviousConfig, TComparisonResult>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TConfig _config;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TPreviousConfig _previousConfig;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TComparisonResult _comparisonResult;

        public TConfig Config
        {
            [DebuggerHidden]
            get { return _config; }
        }

        public TPreviousConfig PreviousConfig
        {
            [DebuggerHidden]
            get { return _previousConfig; }
        }

        public TComparisonResult ComparisonResult
        {
            [DebuggerHidden]
            get { return _comparisonResult; }
        }

        [DebuggerHidden]
        public ConfigComparisonAnonymousType(TConfig config, TPreviousConfig previousConfig, TComparisonResult comparisonResult)
        {
            _config = config;
            _previousConfig = previousConfig;
            _comparisonResult = comparisonResult;
        }

        [DebuggerHidden]
        public override bool Equals([CanBeNull] object obj)
        {
            var x = obj as ConfigComparisonAnonymousType<TConfig, TPreviousConfig, TComparisonResult>;
            if (this == x)
            {
                return true;
            }
            // Fields are compared from first to last with each type's default comparer, stopping
            // at the first mismatch. A reference-typed config that does not override Equals is
            // therefore compared by reference.
            return (x != null) && EqualityComparer<TConfig>.Default.Equals(_config, x._config) && EqualityComparer<TPreviousConfig>.Default.Equals(_previousConfig, x._previousConfig) && EqualityComparer<TComparisonResult>.Default.Equals(_comparisonResult, x._comparisonResult);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // The hash starts from a fixed seed multiplied inside unchecked, so the constant
            // product wraps instead of failing. For each field it then multiplies the running
            // value by -1521134295 and adds that field's default hash. A null field adds 0.
            return ((unchecked(-1056252541 * -1521134295) + EqualityComparer<TConfig>.Default.GetHashCode(_config))*-1521134295 + EqualityComparer<TPreviousConfig>.Default.GetHashCode(_previousConfig))*-1521134295 + EqualityComparer<TComparisonResult>.Default.GetHashCode(_comparisonResult);
        }

        [DebuggerHidden]
        public override string ToString()
        {
            return $"{{ Config = {(_config == null ? null : _config.ToString())}, PreviousConfig = {(_previousConfig == null ? null : _previousConfig.ToString())}, ComparisonResult = {(_comparisonResult == null ? null : _comparisonResult.ToString())} }}";
        }
    }
}
