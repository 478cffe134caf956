/*
 * Carries an instance type and a converter type together as one immutable value that can be
 * compared and hashed by content. The fields are assigned only in the constructor. The equality,
 * hash and text members each combine the two fields in the same fixed order.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;

namespace TordaLor.Scaffolding
{
    internal sealed class InstanceConverterAnonymousType<TInstanceType, TConverterType>
    {
        /// <summary>
        /// Hidden from debugger views, as is the other field, so inspecting an instance shows only
        /// the InstanceType and ConverterType properties.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TInstanceType _instanceType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TConverterType _converterType;

        public TInstanceType InstanceType
        {
            [DebuggerHidden]
            get { return _instanceType; }
        }

        public TConverterType ConverterType
        {
            [DebuggerHidden]
            get { return _converterType; }
        }

        [DebuggerHidden]
        public InstanceConverterAnonymousType(TInstanceType instanceType, TConverterType converterType)
        {
            _instanceType = instanceType;
            _converterType = converterType;
        }

        [DebuggerHidden]
        public override bool Equals([CanBeNull] object obj)
        {
            var x = obj as InstanceConverterAnonymousType<TInstanceType, TConverterType>;
            if (this == x)
            {
                return true;
            }
            return (x != null) && EqualityComparer<TInstanceType>.Default.Equals(_instanceType, x._instanceType) && EqualityComparer<TConverterType>.Default.Equals(_converterType, x._converterType);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Field order matters here. Swapping the two values between instances changes the
            // hash, because the first field's hash is multiplied once more than the second's.
            return (unchecked(323536015 * -1521134295) + EqualityComparer<TInstanceType>.Default.GetHashCode(_instanceType))*-1521134295 + EqualityComparer<TConverterType>.Default.GetHashCode(_converterType);
        }

        [DebuggerHidden]
        public override string ToString()
        {
            return $"{{ InstanceType = {(_instanceType == null ? null : _instanceType.ToString())}, ConverterType = {(_converterType == null ? null : _converterType.ToString())} }}";
        }
    }
}
