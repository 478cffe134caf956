/*
 * Bundles five generic values into one read-only record that compares, hashes and prints by value:
 * a product name, three values whose names end in Guid, and a channel value. The constructor fills
 * the five fields in parameter order, and the properties return them unchanged. Equals and
 * GetHashCode read the same five fields, so equal records always hash alike. ToString passes the
 * five values to a format string taken from ResourceStrings.
 */
using System;

namespace TordaLor.Native {
    internal sealed class DeviceCapabilities<TProductName, TManufacturerGuid, TNameGuid, TProductGuid, TChannels> {
        public TProductName ProductName
        {
            get
            {
                return productNameValue;
            }
        }

        public TManufacturerGuid ManufacturerGuid
        {
            get
            {
                return manufacturerGuidValue;
            }
        }

        public TNameGuid NameGuid
        {
            get
            {
                return nameGuidValue;
            }
        }

        public TProductGuid ProductGuid
        {
            get
            {
                return productGuidValue;
            }
        }

        public TChannels Channels
        {
            get
            {
                return channelsValue;
            }
        }

        /// <summary>
        /// DebuggerBrowsable Never hides the backing fields in the debugger, so each value shows
        /// only through its property.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly TProductName productNameValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly TManufacturerGuid manufacturerGuidValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly TNameGuid nameGuidValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly TProductGuid productGuidValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly TChannels channelsValue;

        /// <summary>
        /// DebuggerHidden keeps the debugger from stepping into this constructor. No argument is
        /// checked, so null fields are allowed and flow through the other members.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public DeviceCapabilities(TProductName productNameValue, TManufacturerGuid manufacturerGuidValue, TNameGuid nameGuidValue, TProductGuid productGuidValue, TChannels channelsValue)
        {
            this.productNameValue = productNameValue;
            this.manufacturerGuidValue = manufacturerGuidValue;
            this.nameGuidValue = nameGuidValue;
            this.productGuidValue = productGuidValue;
            this.channelsValue = channelsValue;
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object obj)
        {
            // Fields are compared in declaration order, and the && chain stops at the first
            // mismatch. A different closed generic type never matches, even when its values are
            // equal.
            return this == obj || (obj is DeviceCapabilities<TProductName, TManufacturerGuid, TNameGuid, TProductGuid, TChannels> other && System.Collections.Generic.EqualityComparer<TProductName>.Default.Equals(productNameValue, other.productNameValue) && System.Collections.Generic.EqualityComparer<TManufacturerGuid>.Default.Equals(manufacturerGuidValue, other.manufacturerGuidValue) && System.Collections.Generic.EqualityComparer<TNameGuid>.Default.Equals(nameGuidValue, other.nameGuidValue) && System.Collections.Generic.EqualityComparer<TProductGuid>.Default.Equals(productGuidValue, other.productGuidValue) && System.Collections.Generic.EqualityComparer<TChannels>.Default.Equals(channelsValue, other.channelsValue));
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Each step multiplies the running value and then adds the next field hash, so the
            // position of a value affects the result. Keep this field list in step with Equals.
            return ((((unchecked(750690308 * -1521134295) + System.Collections.Generic.EqualityComparer<TProductName>.Default.GetHashCode(productNameValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<TManufacturerGuid>.Default.GetHashCode(manufacturerGuidValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<TNameGuid>.Default.GetHashCode(nameGuidValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<TProductGuid>.Default.GetHashCode(productGuidValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<TChannels>.Default.GetHashCode(channelsValue);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // For a null reference field, the null test passes null, and string.Format prints that
            // as empty. For a value-type field the test never fires, so ToString is always called.
            // Arguments fill the placeholders by position, so their order here decides where each
            // value appears.
            return string.Format(null, ResourceStrings.GetString(21647), (!(productNameValue != null)) ? null : productNameValue.ToString(), (!(manufacturerGuidValue != null)) ? null : manufacturerGuidValue.ToString(), (!(nameGuidValue != null)) ? null : nameGuidValue.ToString(), (!(productGuidValue != null)) ? null : productGuidValue.ToString(), (!(channelsValue != null)) ? null : channelsValue.ToString());
        }
    }
}
