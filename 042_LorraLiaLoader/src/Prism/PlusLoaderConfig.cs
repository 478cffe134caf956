/*
 * Versioned loader settings, read and written as JSON: the selected hub (DataSource), user name,
 * locale and password, plus two predefined hub entries kept as static fields.
 */
using System.Globalization;
using System.Security;
using Newtonsoft.Json;
using TordaLor.Converters;
using TordaLor.Modularity;

namespace LorraLia.Loader.Prism
{
    public sealed record PlusLoaderConfig : IPoeEyeConfigVersioned
    {
        public static readonly HubConnectionInfo LocalHub =
            new HubConnectionInfo
            {
                Description = "Local",
                Uri = "http://localhost:19095",
                RegistrationUri = "http://localhost:5003",
                ProfileUri = "http://localhost:5004",
            };
        
        public static readonly HubConnectionInfo UatHub =
            new HubConnectionInfo
            {
                Description = "UAT",
                Uri = "https://hub-uat.example:2096",
                RegistrationUri = "https://auth-uat.example:2096",
                ProfileUri = "https://profile-uat.example:2096",
            };

        /// <summary>
        /// Holds the two entries in the order Local, UAT; static, so Newtonsoft never writes it
        /// into a saved config.
        /// </summary>
        [JsonIgnore]
        public static readonly HubConnectionInfo[] WellKnownHubs = new[] { LocalHub, UatHub };

        /// <summary>
        /// A record, so comparing two configs compares this hub's four strings by value.
        /// </summary>
        public HubConnectionInfo DataSource { get;set; }
        
        public string Username { get; set; }
        public CultureInfo Locale { get; set; }
        
        /// <summary>
        /// The SecureString is written and read through SafeDataConverter instead of the default
        /// serializer.
        /// </summary>
        [JsonConverter(typeof(SafeDataConverter))]
        public SecureString Password { get; set; }

        public int Version { get; set; }
    }
}
