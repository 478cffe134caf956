/*
 * Holds the required import content and two flags that default to false.
 */
namespace LorraLia.Shared.Services
{
    public sealed record ImportWindowArgs
    {
        public required object Content { get; init; }
        
        public bool Synchronize { get; init; }
        
        public bool AutomaticallyDownload { get; init; }
    }
}
