/*
 * Records a FullName value alongside an Exists value as a read-only pair that is compared, hashed
 * and printed by both values.
 */
namespace TordaLor.Native {
    internal sealed class PathExistence<T1, T2> {
        public T1 FullName
        {
            get
            {
                return fullNameValue;
            }
        }

        /// <summary>
        /// Exists returns the value captured at construction, and nothing here refreshes it later.
        /// </summary>
        public T2 Exists
        {
            get
            {
                return existsValue;
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 fullNameValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T2 existsValue;

        [System.Diagnostics.DebuggerHidden]
        public PathExistence(T1 fullNameValue, T2 existsValue)
        {
            this.fullNameValue = fullNameValue;
            this.existsValue = existsValue;
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object obj)
        {
            // Two instances with the same FullName but different Exists values are unequal,
            // because both fields must match.
            return this == obj || (obj is PathExistence<T1, T2> other && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(fullNameValue, other.fullNameValue) && System.Collections.Generic.EqualityComparer<T2>.Default.Equals(existsValue, other.existsValue));
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Example: when FullName is null, its hash term is 0, so the result is the wrapped
            // seed product times the multiplier plus the Exists hash.
            return (unchecked(832979390 * -1521134295) + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(fullNameValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<T2>.Default.GetHashCode(existsValue);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // FullName fills the first position of the resource format and Exists the second. Null
            // references print as empty.
            return string.Format(null, ResourceStrings.GetString(22482), (!(fullNameValue != null)) ? null : fullNameValue.ToString(), (!(existsValue != null)) ? null : existsValue.ToString());
        }
    }
}
