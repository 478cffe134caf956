/*
 * Empty static class in the scaffolding namespace; it declares no members and no state.
 */
using LorraLia.Loader.Shared.Api;
using LorraLia.Loader.Shared.Scaffolding;
using Grpc.Core;
using Grpc.Core.Interceptors;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class MetadataExtensions
    {
    }
}
