/*
 * Immutable record of a hub's description and its hub, registration and profile addresses,
 * compared by value.
 */
namespace LorraLia.Loader.Prism
{
    public sealed record HubConnectionInfo
    {
        public string Description { get; init; }
        public string Uri { get; init; }
        public string RegistrationUri { get; init; }
        public string ProfileUri { get; init; }
        
        public override string ToString()
        {
            return $"[{Description}] Hub: {Uri}, Registration: {RegistrationUri}, Profile: {ProfileUri}";
        }

    }
}
