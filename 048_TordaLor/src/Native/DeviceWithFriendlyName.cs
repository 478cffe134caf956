/*
 * Couples a device value with a friendly name in a read-only pair that compares, hashes and
 * formats by both values.
 */
namespace TordaLor.Native {
    internal sealed class DeviceWithFriendlyName<T1, T2> {
        public T1 device
        {
            get
            {
                return deviceValue;
            }
        }

        public T2 FriendlyName
        {
            get
            {
                return friendlyNameValue;
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 deviceValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T2 friendlyNameValue;

        /// <summary>
        /// Both arguments are stored as given, with no null check.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public DeviceWithFriendlyName(T1 deviceValue, T2 friendlyNameValue)
        {
            this.deviceValue = deviceValue;
            this.friendlyNameValue = friendlyNameValue;
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object obj)
        {
            // Equality needs both device and FriendlyName to match under their default comparers.
            // A pair with an equal device but a different name is unequal.
            return this == obj || (obj is DeviceWithFriendlyName<T1, T2> other && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(deviceValue, other.deviceValue) && System.Collections.Generic.EqualityComparer<T2>.Default.Equals(friendlyNameValue, other.friendlyNameValue));
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // The device hash enters first and is multiplied again before the name hash is added,
            // so the two fields do not contribute symmetrically.
            return (unchecked(1378106994 * -1521134295) + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(deviceValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<T2>.Default.GetHashCode(friendlyNameValue);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // The format comes from ResourceStrings, with device as the first argument and
            // FriendlyName as the second. Null references print as empty.
            return string.Format(null, ResourceStrings.GetString(21761), (!(deviceValue != null)) ? null : deviceValue.ToString(), (!(friendlyNameValue != null)) ? null : friendlyNameValue.ToString());
        }
    }
}
