/*
 * Wraps a single string Id, so two references are equal, and hash alike, exactly when their Ids
 * match ordinally, with null equal to null.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class ItemReference : IEquatable<ItemReference>
    {
        private Type EqualityContract
        {
            get { return typeof(ItemReference); }
        }

        public string Id { get; set; }

        public static bool operator !=(ItemReference left, ItemReference right)
        {
            return !(left == right);
        }

        /// <summary>
        /// A null left operand yields false unless right is also null, so comparing against null
        /// with == never throws.
        /// </summary>
        public static bool operator ==(ItemReference left, ItemReference right)
        {
            if ((object)left == right)
            {
                return true;
            }
            return (object)left != null && left.Equals(right);
        }

        public override int GetHashCode()
        {
            // Worked case: with Id null the field hash is 0, so the result is just the type's hash
            // times -1521134295.
            return EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Id);
        }

        public override bool Equals(object p)
        {
            return Equals(p as ItemReference);
        }

        public bool Equals(ItemReference p)
        {
            if ((object)this != p)
            {
                if ((object)p != null && EqualityContract == p.EqualityContract)
                {
                    return EqualityComparer<string>.Default.Equals(Id, p.Id);
                }
                return false;
            }
            return true;
        }

        public ItemReference Clone()
        {
            return new ItemReference(this);
        }

        /// <summary>
        /// Used by Clone to copy the Id reference. Since strings are immutable, the copy shares no
        /// mutable state.
        /// </summary>
        private ItemReference(ItemReference obj0)
        {
            Id = obj0.Id;
        }

        public ItemReference()
        {
        }
    }
}
