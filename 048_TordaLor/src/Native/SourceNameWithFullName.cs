/*
 * Pairs a SourceName value with a FullName value in a read-only holder that compares, hashes and
 * formats by value.
 */
namespace TordaLor.Native {
    internal sealed class SourceNameWithFullName<T1, T2> {
        public T1 SourceName
        {
            get
            {
                return sourceNameValue;
            }
        }

        public T2 FullName
        {
            get
            {
                return fullNameValue;
            }
        }

        /// <summary>
        /// Hidden from debugger views; the SourceName property shows the same value.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 sourceNameValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T2 fullNameValue;

        /// <summary>
        /// The parameters map one to one onto the fields in declaration order and are stored
        /// without validation.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public SourceNameWithFullName(T1 sourceNameValue, T2 fullNameValue)
        {
            this.sourceNameValue = sourceNameValue;
            this.fullNameValue = fullNameValue;
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object obj)
        {
            // If both references are the same object the result is true at once. Otherwise a null
            // obj, or one of another type, fails the is test, so Equals(null) is false.
            return this == obj || (obj is SourceNameWithFullName<T1, T2> other && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(sourceNameValue, other.sourceNameValue) && System.Collections.Generic.EqualityComparer<T2>.Default.Equals(fullNameValue, other.fullNameValue));
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Any change to which fields feed this hash must be mirrored in Equals, or equal
            // instances could hash differently.
            return (unchecked(849733580 * -1521134295) + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(sourceNameValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<T2>.Default.GetHashCode(fullNameValue);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format(null, ResourceStrings.GetString(22405), (!(sourceNameValue != null)) ? null : sourceNameValue.ToString(), (!(fullNameValue != null)) ? null : fullNameValue.ToString());
        }
    }
}
