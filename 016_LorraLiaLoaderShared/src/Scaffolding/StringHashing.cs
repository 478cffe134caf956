/*
 * Empty static class; it declares no members or state.
 */
using System.Security.Cryptography;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class StringHashing
    {
    }
}
