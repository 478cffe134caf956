/*
 * Adds the collection's raw bytes to the base collection fields for sharing.
 */
namespace LorraLia.Shared.Sharing;

public record CollectionSharePayload : CollectionPayload
{
    public byte[] CollectionBinary { get; set; }
}
