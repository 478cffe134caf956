/*
 * Groups sort options, listing-visibility options and a counted-value record as nested types of a
 * view model with no members of its own.
 */
using LorraLia.Web.Shared.Scaffolding;

namespace LorraLia.Web.Marketplace
{
    public class ShareLibraryViewModel : DisposableReactiveComponent
    {
        public enum ShareSortType
        {
            DateDesc,
            DateAsc,
            ViewsDesc
        }

        public enum ShareListingType
        {
            PublicOnly,
            UnlistedOnly,
            All
        }

        /// <summary>
        /// Record equality compares both Value and Count.
        /// </summary>
        public sealed record EntityInfo<T>(T Value, int Count);
    }
}
