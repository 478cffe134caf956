/*
 * Declares a static class with no members, so it adds no extension methods.
 */
namespace LorraLia.Web.Marketplace.Prism;

public static class ServiceCollectionExtensions
{
}
