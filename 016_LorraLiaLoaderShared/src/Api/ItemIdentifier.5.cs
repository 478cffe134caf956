/*
 * Wraps a single Id string with value equality, so two identifiers with the same Id compare equal,
 * hash alike and can serve as dictionary keys or set members; ToString goes through the ToJson
 * extension.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class ItemIdentifier : IEquatable<ItemIdentifier>
    {
        public string Id { get; set; }
        
        public override string ToString()
        {
            return this.ToJson();
        }

        #region Equality

        public static bool operator !=(ItemIdentifier left, ItemIdentifier right)
        {
            return !(left == right);
        }

        public static bool operator ==(ItemIdentifier left, ItemIdentifier right)
        {
            return EqualityComparer<ItemIdentifier>.Default.Equals(left, right);
        }

        /// <summary>
        /// HashCode.Combine is seeded randomly per process, so this hash must not be stored or
        /// compared across runs.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(Id);
        }

        public override bool Equals(object obj)
        {
            return obj is ItemIdentifier other && Equals(other);
        }

        public bool Equals(ItemIdentifier other)
        {
            return string.Equals(Id, other.Id);
        }

        #endregion
    }
}
