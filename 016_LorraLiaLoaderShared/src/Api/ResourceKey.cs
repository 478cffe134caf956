/*
 * Wraps a string id in a record that compares by value.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record ResourceKey(string Id)
    {
        /// <summary>
        /// Prints the bare Id instead of the default record format.
        /// </summary>
        public override string ToString()
        {
            return Id;
        }
    }
}
