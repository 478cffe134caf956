/*
 * Bundles six login strings as a value object: user name, password hash, client version, IP,
 * machine name and environment text. All six plus the fixed type feed both the typed Equals and
 * GetHashCode, so equal requests hash alike. The operators and Equals(object) route to the typed
 * Equals, and Clone hands the instance to a constructor that takes it.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed partial class LoginRequest : IEquatable<LoginRequest>
    {
        private Type EqualityContract
        {
            get { return typeof(LoginRequest); }
        }

        public string Username { get; set; }
        public string PasswordHash { get; set; }
        public string ClientVersion { get; set; }
        public string UserIp { get; set; }
        public string MachineName { get; set; }
        public string EnvironmentInfo { get; set; }

        public static bool operator !=(LoginRequest left, LoginRequest right)
        {
            return !(left == right);
        }

        public static bool operator ==(LoginRequest left, LoginRequest right)
        {
            if ((object)left == right)
            {
                return true;
            }
            return (object)left != null && left.Equals(right);
        }

        public override int GetHashCode()
        {
            // Fields are folded in declaration order, each multiplied by -1521134295 before the
            // next hash is added. Swapping two field values therefore generally changes the
            // result.
            return ((((((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295) + EqualityComparer<string>.Default.GetHashCode(Username)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(PasswordHash)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ClientVersion)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(UserIp)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(MachineName)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(EnvironmentInfo);
        }

        public override bool Equals(object p)
        {
            return Equals(p as LoginRequest);
        }

        public bool Equals(LoginRequest p)
        {
            // The same instance returns true before any field is read, and a null argument returns
            // false.
            if ((object)this == p)
            {
                return true;
            }
            if ((object)p == null)
            {
                return false;
            }
            // The comparison stops at the first differing string, and nulls match only nulls.
            if (EqualityContract == p.EqualityContract && EqualityComparer<string>.Default.Equals(Username, p.Username) && EqualityComparer<string>.Default.Equals(PasswordHash, p.PasswordHash) && EqualityComparer<string>.Default.Equals(ClientVersion, p.ClientVersion) && EqualityComparer<string>.Default.Equals(UserIp, p.UserIp) && EqualityComparer<string>.Default.Equals(MachineName, p.MachineName))
            {
                return EqualityComparer<string>.Default.Equals(EnvironmentInfo, p.EnvironmentInfo);
            }
            return false;
        }

        public LoginRequest Clone()
        {
            return new LoginRequest(this);
        }

        public LoginRequest()
        {
        }
    }
}
