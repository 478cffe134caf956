/*
 * Couples a type name with a version as one immutable value that can be compared and hashed by
 * content. Both fields are set only in the constructor and are read in the same order by Equals,
 * GetHashCode and ToString.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;

namespace TordaLor.Scaffolding
{
    internal sealed class TypeNameVersionAnonymousType<TTypeName, TVersion>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TTypeName _typeName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TVersion _version;

        public TTypeName TypeName
        {
            [DebuggerHidden]
            get { return _typeName; }
        }

        public TVersion Version
        {
            [DebuggerHidden]
            get { return _version; }
        }

        [DebuggerHidden]
        public TypeNameVersionAnonymousType(TTypeName typeName, TVersion version)
        {
            _typeName = typeName;
            _version = version;
        }

        [DebuggerHidden]
        public override bool Equals([CanBeNull] object obj)
        {
            var x = obj as TypeNameVersionAnonymousType<TTypeName, TVersion>;
            if (this == x)
            {
                return true;
            }
            // Both parts must match under their default comparers. When TTypeName is string, names
            // are compared ordinally and case-sensitively, so names that differ only in letter
            // case are unequal.
            return (x != null) && EqualityComparer<TTypeName>.Default.Equals(_typeName, x._typeName) && EqualityComparer<TVersion>.Default.Equals(_version, x._version);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            return (unchecked(437772803 * -1521134295) + EqualityComparer<TTypeName>.Default.GetHashCode(_typeName))*-1521134295 + EqualityComparer<TVersion>.Default.GetHashCode(_version);
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // Null parts print as empty, so a null version gives text ending in "Version =  }".
            return $"{{ TypeName = {(_typeName == null ? null : _typeName.ToString())}, Version = {(_version == null ? null : _version.ToString())} }}";
        }
    }
}
