/*
 * Public class in the shared root namespace that declares no members.
 */
namespace LorraLia.Web.Shared
{
    public class _Imports
    {
    }
}
