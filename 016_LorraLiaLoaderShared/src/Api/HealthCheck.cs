using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed partial class LoginRequest : IEquatable<LoginRequest>
    {
        /// <summary>
        /// All fields are nullable and unvalidated; equality and hashing tolerate nulls in any of
        /// them.
        /// </summary>
        private string username;
        private string passwordHash;
        private string clientVersion;
        private string userIp;
        private string machineName;
        private string environmentInfo;

        /// <summary>
        /// Mutable setters mean an instance used as a dictionary key or set member must not change
        /// afterwards, since its hash would no longer match.
        /// </summary>
        public string Username { get => username; set => username = value; }

        public string PasswordHash { get => passwordHash; set => passwordHash = value; }

        public string ClientVersion { get => clientVersion; set => clientVersion = value; }

        public string UserIp { get => userIp; set => userIp = value; }

        public string MachineName { get => machineName; set => machineName = value; }

        public string EnvironmentInfo { get => environmentInfo; set => environmentInfo = value; }

        /// <summary>
        /// Compared in Equals and folded into the hash so that only instances of exactly this type
        /// count as equal; as the class is sealed, it is always typeof(LoginRequest).
        /// </summary>
        private Type EqualityContract => typeof(LoginRequest);
        public static bool operator !=(LoginRequest left, LoginRequest right)
        {
            return !(left == right);
        }

        public static bool operator ==(LoginRequest left, LoginRequest right)
        {
            if (object.ReferenceEquals(left, right))
            {
                return true;
            }

            // Reached only when left and right differ as references, so a null left with a
            // non-null right is unequal. A non-null left falls through to Equals, which handles a
            // null right.
            if (object.ReferenceEquals(left, null))
            {
                return false;
            }

            return left.Equals(right);
        }

        public override int GetHashCode()
        {
            // Field order matters: the hash folds each field in turn with the multiplier
            // -1521134295, so reordering changes every hash value. A null field hashes to 0
            // through EqualityComparer, so nulls are allowed. Arithmetic wraps silently on
            // overflow in the default unchecked context.
            return  ( (  ( (  ( (
                                -1521134295 * EqualityComparer<Type>.Default.GetHashCode(EqualityContract) ) +
                             EqualityComparer<string>.Default.GetHashCode(username) )
                         * -1521134295 + EqualityComparer<string>.Default.GetHashCode(passwordHash) )
                     * -1521134295 + EqualityComparer<string>.Default.GetHashCode(clientVersion) ) * -1521134295 +
                 EqualityComparer<string>.Default.GetHashCode(userIp) )
             * -1521134295 + EqualityComparer<string>.Default.GetHashCode(machineName) ) * -1521134295 +
         EqualityComparer<string>.Default.GetHashCode(environmentInfo);
        }

        public override bool Equals(object obj)
        {
            // A non-LoginRequest argument becomes null through the as cast and so compares
            // unequal.
            return this.Equals(obj as LoginRequest);
        }

        public bool Equals(LoginRequest other)
        {
            // Short-circuits on reference identity, then rejects null, then compares fields in
            // declaration order with ordinal, case-sensitive string equality. Two null fields
            // compare equal.
            return ReferenceEquals(this, other) || !( other is null ) && (
                       ( this.EqualityContract == other.EqualityContract ) && ( EqualityComparer<string>.Default.Equals(
                                                                    this.username, other.username ) && ( EqualityComparer<string>.Default.Equals(
                                                                                  this.passwordHash,
                                                                                  other.passwordHash ) && ( EqualityComparer<string>.Default.Equals(
                                                                                                 this.clientVersion,
                                                                                                 other.clientVersion ) && ( EqualityComparer<string>.Default.Equals(
                                                                                                        this.userIp,
                                                                                                        other.userIp ) && ( EqualityComparer<string>.Default.Equals(
                                                                                                                       this.machineName,
                                                                                                                       other.machineName ) && EqualityComparer<string>.Default.Equals(
                                                                                                                       this.environmentInfo,
                                                                                                                       other.environmentInfo ) ) ) ) ) ) );
        }

        /// <summary>
        /// The copy constructor used here lives in another part of this partial class; it must copy
        /// every field that Equals compares or a clone will not equal its source.
        /// </summary>
        public LoginRequest Clone()
        {
            return new LoginRequest(this);
        }

        public LoginRequest() { }
    }

    public sealed partial class LoginResponse : IEquatable<LoginResponse>
    {
        private Version serverVersion;
        private string license;
        private string token;
        /// <summary>
        /// Holds one key per assembly name; it may be null, and equality treats it as a reference.
        /// </summary>
        private IDictionary<string, string> assemblyKeyByName;

        public Version ServerVersion { get => serverVersion; set => serverVersion = value; }

        public string License { get => license; set => license = value; }

        public string Token { get => token; set => token = value; }

        public IDictionary<string, string> AssemblyKeyByName { get => assemblyKeyByName; set => assemblyKeyByName = value; }

        private Type EqualityContract => typeof(LoginResponse);
        public static bool operator !=(LoginResponse left, LoginResponse right)
        {
            return !(left == right);
        }

        public static bool operator ==(LoginResponse left, LoginResponse right)
        {
            if (object.ReferenceEquals(left, right))
            {
                return true;
            }

            if (object.ReferenceEquals(left, null))
            {
                return false;
            }

            return left.Equals(right);
        }

        public override int GetHashCode()
        {
            // AssemblyKeyByName is hashed by reference through the default comparer, so two
            // responses holding equal but separate dictionaries hash differently.
            return ( ( ( (
                                -1521134295 * EqualityComparer<Type>.Default.GetHashCode(EqualityContract) ) +
                         EqualityComparer<Version>.Default.GetHashCode(serverVersion) )
                     * -1521134295 + EqualityComparer<string>.Default.GetHashCode(license) )
                 * -1521134295 + EqualityComparer<string>.Default.GetHashCode(token) ) * -1521134295 +
             EqualityComparer<IDictionary<string, string>>.Default.GetHashCode(assemblyKeyByName);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as LoginResponse);
        }

        public bool Equals(LoginResponse other)
        {
            // The dictionary is compared by reference, not by contents: two responses with
            // identical key maps in different dictionary instances are not equal. A clone stays
            // equal only while it shares the same dictionary instance.
            return ReferenceEquals(this, other) || !( other is null ) && (
                       ( this.EqualityContract == other.EqualityContract ) && ( EqualityComparer<Version>.Default.Equals(
                                                                    this.serverVersion, other.serverVersion ) && ( EqualityComparer<string>.Default.Equals(
                                                                                  this.license,
                                                                                  other.license ) && ( EqualityComparer<string>.Default.Equals(
                                                                                                 this.token,
                                                                                                 other.token ) && EqualityComparer<IDictionary<string, string>>.Default.Equals(
                                                                                                 this.assemblyKeyByName,
                                                                                                 other.assemblyKeyByName ) ) ) ) );
        }

        /// <summary>
        /// The dictionary reference is expected to be shared, not copied, so the clone and its
        /// source would see each other's key changes; that follows only if the copy constructor in
        /// the other part of this class copies the reference.
        /// </summary>
        public LoginResponse Clone()
        {
            return new LoginResponse(this);
        }

        public LoginResponse() { }
    }

    public sealed class Credentials : IEquatable<Credentials>
    {
        private string username;
        private string passwordHash;

        private Type EqualityContract => typeof(Credentials);
        public string Username { get => username; set => username = value; }

        public string PasswordHash { get => passwordHash; set => passwordHash = value; }

        public static bool operator !=(Credentials left, Credentials right)
        {
            return !(left == right);
        }

        public static bool operator ==(Credentials left, Credentials right)
        {
            if (object.ReferenceEquals(left, right))
            {
                return true;
            }

            if (object.ReferenceEquals(left, null))
            {
                return false;
            }

            return left.Equals(right);
        }

        public override int GetHashCode()
        {
            // Same folding as the other contracts: the type hash times -1521134295, plus username,
            // then that total times -1521134295, plus passwordHash.
            return ( (
                            -1521134295 * EqualityComparer<Type>.Default.GetHashCode(EqualityContract) ) +
                     EqualityComparer<string>.Default.GetHashCode(username) )
                 * -1521134295 + EqualityComparer<string>.Default.GetHashCode(passwordHash);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as Credentials);
        }

        public bool Equals(Credentials other)
        {
            return ReferenceEquals(this, other) || !( other is null ) && (
                       ( this.EqualityContract == other.EqualityContract ) && ( EqualityComparer<string>.Default.Equals(
                                                                    this.username, other.username ) && EqualityComparer<string>.Default.Equals(
                                                                    this.passwordHash, other.passwordHash ) ) );
        }

        public Credentials Clone()
        {
            return new Credentials(this);
        }

        /// <summary>
        /// Copies both strings by reference; strings are immutable, so the clone is independent in
        /// practice. Any field added later must be copied here too, or Clone stops preserving
        /// equality.
        /// </summary>
        private Credentials(Credentials original)
        {
            username = original.username;
            passwordHash = original.passwordHash;
        }

        public Credentials() { }
    }

    public sealed partial class ContentRequest : IEquatable<ContentRequest>
    {
        private string username;
        private string clientVersion;
        private string content;

        public string Username { get => username; set => username = value; }

        public string ClientVersion { get => clientVersion; set => clientVersion = value; }

        public string Content { get => content; set => content = value; }

        private Type EqualityContract => typeof(ContentRequest);
        public static bool operator !=(ContentRequest left, ContentRequest right)
        {
            return !(left == right);
        }

        public static bool operator ==(ContentRequest left, ContentRequest right)
        {
            if (object.ReferenceEquals(left, right))
            {
                return true;
            }

            if (object.ReferenceEquals(left, null))
            {
                return false;
            }

            return left.Equals(right);
        }

        public override int GetHashCode()
        {
            // Content may be large; hashing it walks the whole string each time, so keys built
            // from this type cost time in proportion to content length.
            return ( (
                             ( -1521134295 * EqualityComparer<Type>.Default.GetHashCode(EqualityContract) ) +
                             EqualityComparer<string>.Default.GetHashCode(username) )
                         * -1521134295 + EqualityComparer<string>.Default.GetHashCode(clientVersion) )
                     * -1521134295 +
                     EqualityComparer<string>.Default.GetHashCode(content);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as ContentRequest);
        }

        public bool Equals(ContentRequest other)
        {
            return ReferenceEquals(this, other) || !( other is null ) && (
                       ( this.EqualityContract == other.EqualityContract ) && ( EqualityComparer<string>.Default.Equals(
                                                                    this.username, other.username ) && ( EqualityComparer<string>.Default.Equals(
                                                                                  this.clientVersion,
                                                                                  other.clientVersion ) && EqualityComparer<string>.Default.Equals(
                                                                                  this.content, other.content ) ) ) );
        }

        public ContentRequest Clone()
        {
            return new ContentRequest(this);
        }

        public ContentRequest() { }
    }

    public sealed class EntityId : IEquatable<EntityId>
    {
        private string id;

        private Type EqualityContract => typeof(EntityId);
        public string Id { get => id; set => id = value; }

        public static bool operator !=(EntityId left, EntityId right)
        {
            return !(left == right);
        }

        public static bool operator ==(EntityId left, EntityId right)
        {
            if (object.ReferenceEquals(left, right))
            {
                return true;
            }

            if (object.ReferenceEquals(left, null))
            {
                return false;
            }

            return left.Equals(right);
        }

        public override int GetHashCode()
        {
            // With a single field the hash is just the type hash times -1521134295, plus the id
            // hash; a null id adds 0.
            return      (
                              -1521134295 *
                              EqualityComparer<Type>.Default.GetHashCode(EqualityContract) ) +
                      EqualityComparer<string>.Default.GetHashCode(id);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as EntityId);
        }

        public bool Equals(EntityId other)
        {
            // Ids compare ordinally, so differing letter case yields different ids.
            return ReferenceEquals(this, other) || !( other is null ) && (
                       ( this.EqualityContract == other.EqualityContract ) && EqualityComparer<string>.Default.Equals(
                           this.id, other.id ) );
        }

        public EntityId Clone()
        {
            return new EntityId(this);
        }

        /// <summary>
        /// Any field added later must be copied here as well to keep Clone equal to its source.
        /// </summary>
        private EntityId(EntityId original)
        {
            id = original.id;
        }

        public EntityId() { }
    }
}
