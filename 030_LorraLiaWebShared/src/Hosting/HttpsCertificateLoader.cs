/*
 * Empty static class in the hosting namespace; it defines no members.
 */
using System.Security.Cryptography.X509Certificates;
using TordaLor;

namespace LorraLia.Web.Shared.Hosting;

public static class HttpsCertificateLoader
{
}
