/*
 * Resolves an IP address to geolocation data asynchronously. The result may be null, so callers
 * must check it.
 */
using System.Net;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace LorraLia.Web.Data.Services
{
    public interface IGeolocationService
    {
        [ItemCanBeNull]
        Task<GeolocationInfo> FindByIp([NotNull] IPAddress ipAddress);
    }
}
