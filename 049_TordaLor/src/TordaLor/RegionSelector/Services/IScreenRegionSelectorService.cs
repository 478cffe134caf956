/*
 * Declares one asynchronous operation that takes a Size and returns a RegionSelectorResult.
 */
using System.Drawing;
using System.Threading.Tasks;

namespace TordaLor.RegionSelector.Services;

public interface IScreenRegionSelectorService
{
    public Task<RegionSelectorResult> SelectRegion(Size minSelection);
}
