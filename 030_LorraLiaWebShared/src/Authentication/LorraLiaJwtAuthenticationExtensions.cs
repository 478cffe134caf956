using LorraLia.Loader.Shared.Security;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.DependencyInjection;
using TordaLor;

namespace LorraLia.Web.Shared.Authentication;

/// <summary>
/// Registers JWT bearer validation for the product's tokens.
/// </summary>
public static class LorraLiaJwtAuthenticationExtensions
{
}
