/*
 * Pairs a share id with an optional revision, printed as "id" or "id#revision".
 */
namespace LorraLia.Shared.Sharing;

public readonly record struct AuraShareRevId(AuraShareId Id, long? Revision)
{
    public override string ToString()
    {
        // An empty long? boxes to null, so a missing revision prints only the id.
        return ReferenceEquals(Revision, null)
            ? Id.ToString()
            : $"{Id}#{Revision}";
    }
}
