/*
 * Adds a UseUiCore step to the module set builder for fluent chaining.
 */
using LorraLia.Loader.Shared;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Triggers;
using TordaLor;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.SDK.Runtime
{
    public static class LorraLiaCoreModuleSetBuilderExtensions
    {
        /// <summary>
        /// Registers nothing and returns the same builder, so later calls chain on it.
        /// </summary>
        public static ILorraLiaModuleSetBuilder UseUiCore(this ILorraLiaModuleSetBuilder modules)
        {
            return modules;
        }
    }
}
