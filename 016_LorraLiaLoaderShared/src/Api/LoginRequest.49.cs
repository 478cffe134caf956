/*
 * Bundles what a login sends into a mutable object compared field by field: username, password
 * hash, client version, user IP, machine name and environment text. Equals(LoginRequest) checks
 * the type contract and then the six strings in declaration order, stopping at the first mismatch.
 * The == and != operators route through it after reference and null checks. GetHashCode combines
 * the same six strings so that equal requests hash alike, and Clone passes this instance to a
 * copying constructor.
 */
#pragma warning disable
using global::RestEase;
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed partial class LoginRequest : IEquatable<LoginRequest>
    {
        private string username;

        private string passwordHash;

        private string clientVersion;

        private string userIp;

        private string machineName;

        private string environmentInfo;

        /// <summary>
        /// Returns this class's own type and is read by both Equals and GetHashCode, so the type
        /// contract is part of every comparison.
        /// </summary>
        private Type EqualityContract => typeof(LoginRequest);

        public string Username
        {
            get
            {
                return username;
            }
            set
            {
                username = value;
            }
        }
        public string PasswordHash
        {
            get
            {
                return passwordHash;
            }
            set
            {
                passwordHash = value;
            }
        }
        public string ClientVersion
        {
            get
            {
                return clientVersion;
            }
            set
            {
                clientVersion = value;
            }
        }
        public string UserIp
        {
            get
            {
                return userIp;
            }
            set
            {
                userIp = value;
            }
        }
        public string MachineName
        {
            get
            {
                return machineName;
            }
            set
            {
                machineName = value;
            }
        }
        public string EnvironmentInfo
        {
            get
            {
                return environmentInfo;
            }
            set
            {
                environmentInfo = value;
            }
        }

        public LoginRequest()
        {
        }

        /// <summary>
        /// Defined as the 1-or-0 result of == compared with ArrayData.GetInt(1), so it always
        /// follows whatever == decides.
        /// </summary>
        public static bool operator !=(LoginRequest r1, LoginRequest r2)
        {
            return (r1 == r2 ? 1 : 0) == ArrayData.GetInt(1);
        }

        public static bool operator ==(LoginRequest r1, LoginRequest r2)
        {
            // The reference check covers the same instance and both-null first. A null left
            // operand is then answered here, since calling Equals on it would fail.
            if (ReferenceEquals(r1, r2))
            {
                return ArrayData.GetInt(0) != 0;
            }
            if (ReferenceEquals(r1, null))
            {
                return ArrayData.GetInt(1) != 0;
            }
            return r1.Equals(r2);
        }

        public override int GetHashCode()
        {
            // Worked order: h = hash(contract), then for username, passwordHash, clientVersion,
            // userIp, machineName and environmentInfo in turn, h = h * ArrayData.GetInt(42) +
            // hash(field). Every field hashed here is also checked by Equals, which keeps equal
            // requests on equal hashes.
            return (((((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * ArrayData.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(username)) * ArrayData.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(passwordHash)) * ArrayData.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(clientVersion)) * ArrayData.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(userIp)) * ArrayData.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(machineName)) * ArrayData.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(environmentInfo);
        }

        public override bool Equals(object? other)
        {
            return Equals(other as LoginRequest);
        }

        public bool Equals(LoginRequest? other)
        {
            // A null or differently typed argument, or any mismatch among the first five strings,
            // returns the ArrayData.GetInt(1) test. The default string comparer is ordinal and
            // case-sensitive, so "Admin" and "admin" differ.
            if (ReferenceEquals(other, null)
                || EqualityContract != other.EqualityContract
                || !EqualityComparer<string>.Default.Equals(username, other.username)
                || !EqualityComparer<string>.Default.Equals(passwordHash, other.passwordHash)
                || !EqualityComparer<string>.Default.Equals(clientVersion, other.clientVersion)
                || !EqualityComparer<string>.Default.Equals(userIp, other.userIp)
                || !EqualityComparer<string>.Default.Equals(machineName, other.machineName))
            {
                return ArrayData.GetInt(1) != 0;
            }
            return EqualityComparer<string>.Default.Equals(environmentInfo, other.environmentInfo);
        }

        /// <summary>
        /// Hands this instance to the constructor overload that takes a LoginRequest, yielding a
        /// separate object that Equals treats as equal.
        /// </summary>
        public LoginRequest Clone()
        {
            return new LoginRequest(this);
        }
    }
}
