/*
 * Wraps a single value of type TType in an immutable object whose equality, hash code and text all
 * come from that one value.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;

namespace TordaLor.Scaffolding
{
    internal sealed class TypeAnonymousType<TType>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TType _type;

        public TType Type
        {
            [DebuggerHidden]
            get { return _type; }
        }

        [DebuggerHidden]
        public TypeAnonymousType(TType type)
        {
            _type = type;
        }

        [DebuggerHidden]
        public override bool Equals([CanBeNull] object obj)
        {
            var x = obj as TypeAnonymousType<TType>;
            if (this == x)
            {
                return true;
            }
            return (x != null) && EqualityComparer<TType>.Default.Equals(_type, x._type);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // With only one field there is no per-field multiply. The hash is the wrapped seed
            // product plus the value's default hash, so two wrappers hash alike exactly when their
            // values do under the default comparer.
            return unchecked(2028273436 * -1521134295) + EqualityComparer<TType>.Default.GetHashCode(_type);
        }

        [DebuggerHidden]
        public override string ToString()
        {
            return $"{{ Type = {(_type == null ? null : _type.ToString())} }}";
        }
    }
}
