/*
 * Record for a shared collection's integer version and password flag, constructible from either
 * payload type.
 */
namespace LorraLia.Shared.Sharing;

public record CollectionMetadata
{
    public CollectionMetadata(CollectionPayload collectionPayload)
    {
        
    }

    public CollectionMetadata(CollectionSharePayload collectionPayload)
    {
        
    }

    public int Version { get; set; }

    public bool HasPassword { get; set; }
}
