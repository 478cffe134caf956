/*
 * Keeps a source directory value together with a files value in a read-only pair with value-based
 * Equals, GetHashCode and ToString.
 */
namespace TordaLor.Native {
    internal sealed class DirectoryFiles<T1, T2> {
        public T1 sourceDirectory
        {
            get
            {
                return sourceDirectoryValue;
            }
        }

        public T2 files
        {
            get
            {
                return filesValue;
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 sourceDirectoryValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T2 filesValue;

        /// <summary>
        /// The fields are assigned only here, so an instance never changes which objects it holds.
        /// Any change inside those objects is not guarded here.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public DirectoryFiles(T1 sourceDirectoryValue, T2 filesValue)
        {
            this.sourceDirectoryValue = sourceDirectoryValue;
            this.filesValue = filesValue;
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object obj)
        {
            // When a field type does not override Equals, the default comparer falls back to
            // reference identity. For example, two pairs holding separate array instances with the
            // same contents compare unequal.
            return this == obj || (obj is DirectoryFiles<T1, T2> other && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(sourceDirectoryValue, other.sourceDirectoryValue) && System.Collections.Generic.EqualityComparer<T2>.Default.Equals(filesValue, other.filesValue));
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Only the pair of field hashes and their order feed this value, matching the two
            // fields that Equals checks.
            return (unchecked(1273518865 * -1521134295) + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(sourceDirectoryValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<T2>.Default.GetHashCode(filesValue);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format(null, ResourceStrings.GetString(21601), (!(sourceDirectoryValue != null)) ? null : sourceDirectoryValue.ToString(), (!(filesValue != null)) ? null : filesValue.ToString());
        }
    }
}
