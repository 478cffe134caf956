/*
 * Holds one TSaveCommandCounter value and one TLoadCommandCounter value as an immutable pair that
 * compares, hashes and prints by value. The constructor sets both fields once, and the read-only
 * properties expose them. Equals, GetHashCode and ToString read the same two fields in the same
 * order, so two instances built from equal values are equal and hash alike.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;

namespace TordaLor.Scaffolding
{
    internal sealed class CommandCountersAnonymousType<TSaveCommandCounter, TLoadCommandCounter>
    {
        /// <summary>
        /// Hidden from debugger variable views, like the other field, so that only the property of
        /// the same name is shown.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TSaveCommandCounter _saveCommandCounter;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TLoadCommandCounter _loadCommandCounter;

        public TSaveCommandCounter saveCommandCounter
        {
            [DebuggerHidden]
            get { return _saveCommandCounter; }
        }

        public TLoadCommandCounter loadCommandCounter
        {
            [DebuggerHidden]
            get { return _loadCommandCounter; }
        }

        [DebuggerHidden]
        public CommandCountersAnonymousType(TSaveCommandCounter saveCommandCounter, TLoadCommandCounter loadCommandCounter)
        {
            _saveCommandCounter = saveCommandCounter;
            _loadCommandCounter = loadCommandCounter;
        }

        [DebuggerHidden]
        public override bool Equals([CanBeNull] object obj)
        {
            var x = obj as CommandCountersAnonymousType<TSaveCommandCounter, TLoadCommandCounter>;
            // This checks references on the cast result. A null or differently typed obj becomes
            // null through as, fails this test and then fails the null check below.
            if (this == x)
            {
                return true;
            }
            return (x != null) && EqualityComparer<TSaveCommandCounter>.Default.Equals(_saveCommandCounter, x._saveCommandCounter) && EqualityComparer<TLoadCommandCounter>.Default.Equals(_loadCommandCounter, x._loadCommandCounter);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            return (unchecked(-2078993645 * -1521134295) + EqualityComparer<TSaveCommandCounter>.Default.GetHashCode(_saveCommandCounter))*-1521134295 + EqualityComparer<TLoadCommandCounter>.Default.GetHashCode(_loadCommandCounter);
        }

        [DebuggerHidden]
        public override string ToString()
        {
            return $"{{ saveCommandCounter = {(_saveCommandCounter == null ? null : _saveCommandCounter.ToString())}, loadCommandCounter = {(_loadCommandCounter == null ? null : _loadCommandCounter.ToString())} }}";
        }
    }
}
