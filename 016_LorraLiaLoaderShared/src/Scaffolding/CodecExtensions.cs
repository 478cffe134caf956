/*
 * Declares a static class in this namespace that holds no members.
 */
namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class CodecExtensions
    {
    }
}
