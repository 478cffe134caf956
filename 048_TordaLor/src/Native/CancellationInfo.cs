/*
 * Pairs two generic values in a read-only holder whose equality, hash code and text all come from
 * both values, so two instances built separately with equal values compare equal and hash alike.
 * The fields are set only by the constructor, and every other member just reads them.
 */
namespace TordaLor.Native {
    internal sealed class CancellationInfo<T1, T2> {
        public T1 IsCancellationRequested
        {
            get
            {
                return isCancellationRequestedValue;
            }
        }

        public T2 CanBeCanceled
        {
            get
            {
                return canBeCanceledValue;
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 isCancellationRequestedValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T2 canBeCanceledValue;

        [System.Diagnostics.DebuggerHidden]
        public CancellationInfo(T1 isCancellationRequestedValue, T2 canBeCanceledValue)
        {
            this.isCancellationRequestedValue = isCancellationRequestedValue;
            this.canBeCanceledValue = canBeCanceledValue;
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object obj)
        {
            // If both references are the same object the result is true at once. Otherwise obj
            // must be exactly this closed generic type, and each field is compared with
            // EqualityComparer default, so two null fields count as equal.
            return this == obj || (obj is CancellationInfo<T1, T2> other && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(isCancellationRequestedValue, other.isCancellationRequestedValue) && System.Collections.Generic.EqualityComparer<T2>.Default.Equals(canBeCanceledValue, other.canBeCanceledValue));
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // The constant seed product sits in unchecked because it overflows and would not
            // compile otherwise. Each field hash, which is 0 for null, is then added and
            // multiplied in field order.
            return (unchecked(468239879 * -1521134295) + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(isCancellationRequestedValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<T2>.Default.GetHashCode(canBeCanceledValue);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format(null, ResourceStrings.GetString(21978), (!(isCancellationRequestedValue != null)) ? null : isCancellationRequestedValue.ToString(), (!(canBeCanceledValue != null)) ? null : canBeCanceledValue.ToString());
        }
    }
}
