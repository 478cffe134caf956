/*
 * Keeps a previous value and a current value side by side as an immutable pair. The constructor
 * sets both fields once, and the pair compares, hashes and prints by those two fields.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;

namespace TordaLor.Scaffolding
{
    internal sealed class PrevCurrAnonymousType<TPrev, TCurr>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TPrev _prev;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TCurr _curr;

        public TPrev prev
        {
            [DebuggerHidden]
            get { return _prev; }
        }

        public TCurr curr
        {
            [DebuggerHidden]
            get { return _curr; }
        }

        [DebuggerHidden]
        public PrevCurrAnonymousType(TPrev prev, TCurr curr)
        {
            _prev = prev;
            _curr = curr;
        }

        [DebuggerHidden]
        public override bool Equals([CanBeNull] object obj)
        {
            // Casting with as turns a null argument, or an instance with other type arguments,
            // into null. The method then returns false for them rather than throwing.
            var x = obj as PrevCurrAnonymousType<TPrev, TCurr>;
            if (this == x)
            {
                return true;
            }
            return (x != null) && EqualityComparer<TPrev>.Default.Equals(_prev, x._prev) && EqualityComparer<TCurr>.Default.Equals(_curr, x._curr);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // The default comparer hashes null as 0, so when both fields are null the result
            // depends only on the seed and all such pairs share one hash.
            return (unchecked(168522851 * -1521134295) + EqualityComparer<TPrev>.Default.GetHashCode(_prev))*-1521134295 + EqualityComparer<TCurr>.Default.GetHashCode(_curr);
        }

        [DebuggerHidden]
        public override string ToString()
        {
            return $"{{ prev = {(_prev == null ? null : _prev.ToString())}, curr = {(_curr == null ? null : _curr.ToString())} }}";
        }
    }
}
