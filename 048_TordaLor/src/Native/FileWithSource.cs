/*
 * Associates a Target value with its sourceFile value in a read-only pair whose equality, hash and
 * text come from both.
 */
namespace TordaLor.Native {
    internal sealed class FileWithSource<T1, T2> {
        public T1 Target
        {
            get
            {
                return targetValue;
            }
        }

        public T2 sourceFile
        {
            get
            {
                return sourceFileValue;
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 targetValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T2 sourceFileValue;

        /// <summary>
        /// Argument order is Target first, then sourceFile. When both type arguments are the same,
        /// the compiler cannot catch swapped arguments.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public FileWithSource(T1 targetValue, T2 sourceFileValue)
        {
            this.targetValue = targetValue;
            this.sourceFileValue = sourceFileValue;
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object obj)
        {
            // A match requires the exact closed type FileWithSource<T1, T2>. Because the class is
            // sealed, no subclass can pass the type test.
            return this == obj || (obj is FileWithSource<T1, T2> other && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(targetValue, other.targetValue) && System.Collections.Generic.EqualityComparer<T2>.Default.Equals(sourceFileValue, other.sourceFileValue));
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // This pair and a pair of another class holding equal values still hash differently,
            // because each class starts from its own seed.
            return (unchecked(-1881181592 * -1521134295) + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(targetValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<T2>.Default.GetHashCode(sourceFileValue);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format(null, ResourceStrings.GetString(21560), (!(targetValue != null)) ? null : targetValue.ToString(), (!(sourceFileValue != null)) ? null : sourceFileValue.ToString());
        }
    }
}
