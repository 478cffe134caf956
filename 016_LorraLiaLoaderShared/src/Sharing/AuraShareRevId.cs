/*
 * ToString joins Id and Revision with a hyphen; a null Revision leaves the hyphen trailing.
 */
using LorraLia.Shared.Sharing;

namespace LorraLia.Loader.Shared.Sharing
{
    public readonly record struct AuraShareRevId(AuraShareId Id, long? Revision)
    {
        public override string ToString()
        {
            return $"{Id}-{Revision}";
        }
    }
}
