/*
 * Pairs a product type with its version as an immutable value whose record-struct equality
 * compares both properties.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public readonly record struct ClientProduct
    {
        public ClientProduct(ProductType ProductType, Version ProductVersion)
        {
            this.ProductType = ProductType;
            this.ProductVersion = ProductVersion;
        }
        public ProductType ProductType { get; }
        public Version ProductVersion { get; }
        /// <summary>
        /// Lets callers unpack a product positionally, as in var (type, version) = product.
        /// </summary>
        public void Deconstruct(out ProductType ProductType, out Version ProductVersion)
        {
            ProductType = this.ProductType;
            ProductVersion = this.ProductVersion;
        }
    }
}
