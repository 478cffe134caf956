/*
 * Wraps one string identifier in a record, so equal ids compare equal by value.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record EntityId
    {
        public string Id { get; set; }
    }
}
