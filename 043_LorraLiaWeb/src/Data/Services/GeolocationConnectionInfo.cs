/*
 * Holds two connection details, Asp and Isp, as plain strings.
 */
using JetBrains.Annotations;

namespace LorraLia.Web.Data.Services
{
    public sealed record GeolocationConnectionInfo
    {
        public string Asp { get; set; }
        public string Isp { get; set; }
    }
}
