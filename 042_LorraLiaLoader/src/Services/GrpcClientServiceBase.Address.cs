using System;

namespace LorraLia.Loader.Services
{
    public abstract partial class GrpcClientServiceBase<TClient>
    {
        /// <summary>
        /// The hub address as an absolute Uri; an address written without a scheme gets https, as
        /// the channel uses TLS.
        /// </summary>
        protected static Uri FormatAddress(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                throw new ArgumentException("Hub address is not set", nameof(address));
            }

            var trimmed = address.Trim();
            return new Uri(trimmed.Contains("://", StringComparison.Ordinal) ? trimmed : $"https://{trimmed}");
        }
    }
}
