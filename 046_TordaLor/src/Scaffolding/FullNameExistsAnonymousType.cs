/*
 * Pairs a full name with an exists value as an immutable record that is equal by value. The
 * constructor sets both fields, and Equals, GetHashCode and ToString read them in the same order.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;

namespace TordaLor.Scaffolding
{
    internal sealed class FullNameExistsAnonymousType<TFullName, TExists>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TFullName _fullName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TExists _exists;

        public TFullName FullName
        {
            [DebuggerHidden]
            get { return _fullName; }
        }

        public TExists Exists
        {
            [DebuggerHidden]
            get { return _exists; }
        }

        [DebuggerHidden]
        public FullNameExistsAnonymousType(TFullName fullName, TExists exists)
        {
            _fullName = fullName;
            _exists = exists;
        }

        [DebuggerHidden]
        public override bool Equals([CanBeNull] object obj)
        {
            // as gives null for any other type, including this class with other type arguments, so
            // such objects are never equal.
            var x = obj as FullNameExistsAnonymousType<TFullName, TExists>;
            if (this == x)
            {
                return true;
            }
            return (x != null) && EqualityComparer<TFullName>.Default.Equals(_fullName, x._fullName) && EqualityComparer<TExists>.Default.Equals(_exists, x._exists);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            return (unchecked(832979390 * -1521134295) + EqualityComparer<TFullName>.Default.GetHashCode(_fullName))*-1521134295 + EqualityComparer<TExists>.Default.GetHashCode(_exists);
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // Doubled braces print literally, and a null field becomes an empty slot. A null
            // FullName with Exists holding bool true prints "{ FullName = , Exists = True }".
            return $"{{ FullName = {(_fullName == null ? null : _fullName.ToString())}, Exists = {(_exists == null ? null : _exists.ToString())} }}";
        }
    }
}
