/*
 * Holds a name and three values whose names end in Guid as a read-only record with value-based
 * equality, hashing and formatted text. The constructor sets all four fields once, and the
 * getters, Equals, GetHashCode and ToString only read them. They all walk the same order: name,
 * ProductGuid, ManufacturerGuid, NameGuid. This order differs from DeviceCapabilities, which puts
 * ManufacturerGuid before NameGuid and ProductGuid.
 */
using System;

namespace TordaLor.Native {
    internal sealed class DeviceIdentity<TName, TProductGuid, TManufacturerGuid, TNameGuid> {
        public TName Name
        {
            get
            {
                return nameValue;
            }
        }

        public TProductGuid ProductGuid
        {
            get
            {
                return productGuidValue;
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

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly TName nameValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly TProductGuid productGuidValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly TManufacturerGuid manufacturerGuidValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly TNameGuid nameGuidValue;

        [System.Diagnostics.DebuggerHidden]
        public DeviceIdentity(TName nameValue, TProductGuid productGuidValue, TManufacturerGuid manufacturerGuidValue, TNameGuid nameGuidValue)
        {
            this.nameValue = nameValue;
            this.productGuidValue = productGuidValue;
            this.manufacturerGuidValue = manufacturerGuidValue;
            this.nameGuidValue = nameGuidValue;
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object obj)
        {
            // Worked case: two instances built from equal name and Guid values are distinct
            // objects, so the identity test fails. All four comparer checks then pass, and the
            // result is true.
            return this == obj || (obj is DeviceIdentity<TName, TProductGuid, TManufacturerGuid, TNameGuid> other && System.Collections.Generic.EqualityComparer<TName>.Default.Equals(nameValue, other.nameValue) && System.Collections.Generic.EqualityComparer<TProductGuid>.Default.Equals(productGuidValue, other.productGuidValue) && System.Collections.Generic.EqualityComparer<TManufacturerGuid>.Default.Equals(manufacturerGuidValue, other.manufacturerGuidValue) && System.Collections.Generic.EqualityComparer<TNameGuid>.Default.Equals(nameGuidValue, other.nameGuidValue));
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Field hashes come from EqualityComparer default, which gives 0 for null. A record
            // whose fields are all null therefore still hashes to a fixed value derived from the
            // seed.
            return (((unchecked(1062080507 * -1521134295) + System.Collections.Generic.EqualityComparer<TName>.Default.GetHashCode(nameValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<TProductGuid>.Default.GetHashCode(productGuidValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<TManufacturerGuid>.Default.GetHashCode(manufacturerGuidValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<TNameGuid>.Default.GetHashCode(nameGuidValue);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // Each argument is the field's ToString text or null, and string.Format renders null
            // as empty text. The format string itself is looked up in ResourceStrings by its
            // numeric key.
            return string.Format(null, ResourceStrings.GetString(21845), (!(nameValue != null)) ? null : nameValue.ToString(), (!(productGuidValue != null)) ? null : productGuidValue.ToString(), (!(manufacturerGuidValue != null)) ? null : manufacturerGuidValue.ToString(), (!(nameGuidValue != null)) ? null : nameGuidValue.ToString());
        }
    }
}
