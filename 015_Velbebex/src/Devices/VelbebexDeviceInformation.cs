using Velbebex.Common;
using System.Collections.Generic;

namespace Velbebex.Devices
{
    /// <summary>
    /// Information about a Velbebex device
    /// </summary>
    public readonly struct VelbebexDeviceInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VelbebexDeviceInformation"/> struct.
        /// </summary>
        /// <param name="productFamily">The product family.</param>
        /// <param name="productType">The product type.</param>
        /// <param name="productVariant">The product variant.</param>
        /// <param name="batch">The batch.</param>
        /// <param name="serial">The serial.</param>
        /// <param name="displayName">The display name.</param>
        public VelbebexDeviceInformation(string productFamily, string productType, string productVariant, string batch, string serial, string displayName)
        {
            this.ProductFamily = productFamily;
            this.ProductType = productType;
            this.ProductVariant = productVariant;
            this.Batch = batch;
            this.Serial = serial;
            this.DisplayName = displayName;
        }

        /// <summary>
        /// The device family
        /// </summary>
        public readonly string ProductFamily;

        /// <summary>
        /// The device type
        /// </summary>
        public readonly string ProductType;

        /// <summary>
        /// The device variant
        /// </summary>
        public readonly string ProductVariant;

        /// <summary>
        /// Device batch
        /// </summary>
        public readonly string Batch;

        /// <summary>
        /// Device serial number
        /// </summary>
        public readonly string Serial;

        /// <summary>
        /// A human-readable friendly name that can be used in Guis
        /// </summary>
        public readonly string DisplayName;

        #region Object overrides
        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Compares fields with ordinal string equality. A null field equals only another null,
            // not an empty string.
            if (obj is VelbebexDeviceInformation info)
            {
                return info.ProductFamily == this.ProductFamily
                    && info.ProductType == this.ProductType
                    && info.ProductVariant == this.ProductVariant
                    && info.Batch == this.Batch
                    && info.Serial == this.Serial
                    && info.DisplayName == this.DisplayName;
            }

            return false;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // Each field is folded in with a fixed multiplier, so the order of fields changes the
            // hash. A null field adds 0.
            int hashCode = 1622982603;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.ProductFamily);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.ProductType);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.ProductVariant);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.Batch);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.Serial);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.DisplayName);
            return hashCode;
        }
        #endregion Object overrides

        #region Helper operators
        /// <summary>
        /// Equals.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns></returns>
        public static bool operator ==(VelbebexDeviceInformation left, VelbebexDeviceInformation right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Difers from.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns></returns>
        public static bool operator !=(VelbebexDeviceInformation left, VelbebexDeviceInformation right)
        {
            // Defined through == so that both operators always agree with Equals.
            return !(left == right);
        }
        #endregion Helper operators

        /// <summary>
        /// Full model number including variant
        /// </summary>
        public string FullModelNumber
        {
            get
            {
                // For example, type "4425" with variant "007" gives "4425/007". A null or empty
                // variant gives the type alone.
                string fullPn = this.ProductType;
                if (!string.IsNullOrEmpty(this.ProductVariant))
                {
                    fullPn += "/" + this.ProductVariant;
                }

                return fullPn;
            }
        }
    }
}
