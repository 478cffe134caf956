/*
 * Declares a manager whose Rent call returns a lease for a given share id.
 */
using LorraLia.Shared.Sharing;

namespace LorraLia.Loader.Shared.Api
{
    public interface ISublicenseManager
    {
        ISublicenseLease Rent(AuraShareId shareId);
    }
}
