/*
 * Empty static class in the hosting namespace; it defines no members, so it registers no services
 * and builds no certificates itself.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TordaLor;

namespace LorraLia.Web.Shared.Hosting;

public static class LettuceEncryptServiceCollectionExtensions
{
}
