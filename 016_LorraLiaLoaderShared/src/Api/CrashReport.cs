/*
 * Holds a crash report's user name, client version and text as a value object. Equality and
 * hashing cover all three strings plus the fixed type. The == and != operators and both Equals
 * overloads all route to the typed Equals, and GetHashCode mixes the same fields, so equal reports
 * hash alike.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed partial class CrashReport : IEquatable<CrashReport>
    {
        private Type EqualityContract
        {
            get { return typeof(CrashReport); }
        }

        public string Username { get; set; }
        public string ClientVersion { get; set; }
        public string Content { get; set; }

        public static bool operator !=(CrashReport left, CrashReport right)
        {
            return !(left == right);
        }

        public static bool operator ==(CrashReport left, CrashReport right)
        {
            // The reference check comes first, so two nulls or the same instance are equal without
            // calling Equals. A null left operand is reached only when right is non-null.
            if ((object)left == right)
            {
                return true;
            }
            return (object)left != null && left.Equals(right);
        }

        public override int GetHashCode()
        {
            return ((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Username)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ClientVersion)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Content);
        }

        public override bool Equals(object p)
        {
            return Equals(p as CrashReport);
        }

        public bool Equals(CrashReport p)
        {
            if ((object)this != p)
            {
                // Strings compare ordinally and case-sensitively through the default comparer, and
                // two null fields count as equal.
                if ((object)p != null && EqualityContract == p.EqualityContract && EqualityComparer<string>.Default.Equals(Username, p.Username) && EqualityComparer<string>.Default.Equals(ClientVersion, p.ClientVersion))
                {
                    return EqualityComparer<string>.Default.Equals(Content, p.Content);
                }
                return false;
            }
            return true;
        }

        public CrashReport Clone()
        {
            return new CrashReport(this);
        }

        public CrashReport()
        {
        }
    }
}
