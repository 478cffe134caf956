/*
 * Declares a static class that has no members.
 */
namespace LorraLia.Zenvato;

public static class LorraLiaZenvatoModuleSetBuilderExtensions
{
}
