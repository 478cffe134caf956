/*
 * Empty static class in the hosting namespace; it defines no members.
 */
using Microsoft.AspNetCore.Server.Kestrel.Core;
using TordaLor;

namespace LorraLia.Web.Shared.Hosting;

public static class KestrelUrlBindingExtensions
{
}
