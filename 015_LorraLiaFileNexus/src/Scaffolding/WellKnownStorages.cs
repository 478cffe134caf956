/*
 * Names the two well-known storage kinds, "Vault" and "Storage", as string constants so callers
 * share one spelling.
 */
using System.Collections.Concurrent;
using Amazon.S3;
using Amazon.S3.Model;
using Microsoft.Extensions.DependencyInjection;
using LorraLia.Web.Modularity;
using TordaLor.Logging;
using TordaLor.Prism;
using Unity;

namespace LorraLia.FileNexus.Scaffolding;

public static class WellKnownStorages
{
    public const string Vault = "Vault";
    public const string Storage = "Storage";
}
