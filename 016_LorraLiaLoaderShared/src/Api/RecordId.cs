/*
 * Holds one mutable string Id and compares instances by value, using the exact type and the Id
 * string, with a matching hash and a Clone that goes through the private copy constructor; the
 * constants come from ResourceArrays.GetInt.
 */
using System;
using System.Collections.Generic;
using LorraLia.Loader.Shared.Api;

namespace LorraLia.Loader.Shared.Api
{
	public sealed class RecordId : IEquatable<RecordId>
	{
		private string id;

		/// <summary>
		/// The class is sealed, so this always returns RecordId, and Equals requires both sides to
		/// report the same type.
		/// </summary>
		private Type EqualityContract
		{
			get
			{
				return typeof(RecordId);
			}
		}

		public string Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		private RecordId(RecordId other)
		{
			id = other.id;
		}

		public RecordId()
		{
		}

		public static bool operator !=(RecordId r1, RecordId r2)
		{
			return (r1 == r2 ? 1 : 0) == ResourceArrays.GetInt(1);
		}

		public static bool operator ==(RecordId r1, RecordId r2)
		{
			// Reference-equal operands, including two nulls, return here, and a null left operand
			// is handled before anyone calls Equals on it.
			if ((object)r1 == (object)r2)
			{
				return ResourceArrays.GetInt(0) != 0;
			}
			if ((object)r1 == null)
			{
				return ResourceArrays.GetInt(1) != 0;
			}
			return r1.Equals(r2);
		}

		public override int GetHashCode()
		{
			// The type's hash is scaled by a looked-up multiplier, then the Id's hash is added;
			// the default comparer accepts a null Id.
			return EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(id);
		}

		public override bool Equals(object obj)
		{
			// Any object that is not a RecordId becomes null through as and takes the null branch
			// of the typed Equals.
			return Equals(obj as RecordId);
		}

		public bool Equals(RecordId other)
		{
			if ((object)other == null || EqualityContract != other.EqualityContract)
			{
				return ResourceArrays.GetInt(1) != 0;
			}
			return EqualityComparer<string>.Default.Equals(id, other.id);
		}

		public RecordId Clone()
		{
			// The clone shares the Id string reference, but strings are immutable, so setting
			// either Id later leaves the other unchanged.
			return new RecordId(this);
		}
	}

}
