/*
 * Declares a static class for this namespace; it has no members.
 */
namespace LorraLia.OpenCVAuras
{
    public static class LorraLiaOpenCvModuleSetBuilderExtensions
    {
    }
}
