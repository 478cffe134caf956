/*
 * Carries what a loader call returns: a server version, a license string, an optional token and an
 * optional map from assembly name to key. It is a mutable object with value equality.
 * Equals(LoaderResponse) compares the type contract, then server version, license and token, and
 * the dictionary last. The operators and GetHashCode follow the same field order, and Clone hands
 * this instance to a copying constructor.
 */
#pragma warning disable
using global::RestEase;
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed partial class LoaderResponse : IEquatable<LoaderResponse>
    {
        private Version serverVersion;

        private string license;

        private string token;

        /// <summary>
        /// Compared and hashed through the default comparer for IDictionary, which calls the map's
        /// own Equals and GetHashCode; unless the map type overrides them, two responses holding
        /// separate maps with identical entries are not equal.
        /// </summary>
        private IDictionary<string, string> assemblyKeyByName;

        private Type EqualityContract => typeof(LoaderResponse);

        public Version ServerVersion
        {
            get
            {
                return serverVersion;
            }
            set
            {
                serverVersion = value;
            }
        }
        public string License
        {
            get
            {
                return license;
            }
            set
            {
                license = value;
            }
        }
        public string? Token
        {
            get
            {
                return token;
            }
            set
            {
                token = value;
            }
        }
        public IDictionary<string, string>? AssemblyKeyByName
        {
            get
            {
                return assemblyKeyByName;
            }
            set
            {
                assemblyKeyByName = value;
            }
        }

        public LoaderResponse()
        {
        }

        /// <summary>
        /// Negates == by checking whether its 1-or-0 result equals ResourceArrays.GetInt(1); null
        /// operands are handled inside ==.
        /// </summary>
        public static bool operator !=(LoaderResponse r1, LoaderResponse r2)
        {
            return (r1 == r2 ? 1 : 0) == ResourceArrays.GetInt(1);
        }

        public static bool operator ==(LoaderResponse r1, LoaderResponse r2)
        {
            // Same reference, including both operands being null, returns the
            // ResourceArrays.GetInt(0) test without reading any field. A null left side with a
            // non-null right side returns the GetInt(1) test, so Equals is never called on null.
            if (ReferenceEquals(r1, r2))
            {
                return ResourceArrays.GetInt(0) != 0;
            }
            if (ReferenceEquals(r1, null))
            {
                return ResourceArrays.GetInt(1) != 0;
            }
            return r1.Equals(r2);
        }

        public override int GetHashCode()
        {
            // Five-step fold in a fixed order: contract, serverVersion, license, token,
            // assemblyKeyByName. Each step multiplies the running value by
            // ResourceArrays.GetInt(42) and adds the next field's hash. A field added to Equals
            // should be added here too, or equal objects can still hash alike but lookups grow
            // weaker.
            return (((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * ResourceArrays.GetInt(42) + EqualityComparer<Version>.Default.GetHashCode(serverVersion)) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(license)) * ResourceArrays.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(token)) * ResourceArrays.GetInt(42) + EqualityComparer<IDictionary<string, string>>.Default.GetHashCode(assemblyKeyByName);
        }

        public override bool Equals(object? other)
        {
            return Equals(other as LoaderResponse);
        }

        public bool Equals(LoaderResponse? other)
        {
            // The checks stop at the first mismatch, so the dictionary comparison runs only once
            // the contract, version, license and token all agree.
            if (ReferenceEquals(other, null)
                || EqualityContract != other.EqualityContract
                || !EqualityComparer<Version>.Default.Equals(serverVersion, other.serverVersion)
                || !EqualityComparer<string>.Default.Equals(license, other.license)
                || !EqualityComparer<string>.Default.Equals(token, other.token))
            {
                return ResourceArrays.GetInt(1) != 0;
            }
            return EqualityComparer<IDictionary<string, string>>.Default.Equals(assemblyKeyByName, other.assemblyKeyByName);
        }

        public LoaderResponse Clone()
        {
            return new LoaderResponse(this);
        }
    }
}
