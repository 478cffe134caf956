/*
 * Abstracts asynchronous screen-region selection with a minimum selection size.
 */
using System.Drawing;
using System.Threading.Tasks;
using TordaLor.RegionSelector;

namespace LorraLia.Controls.Services;

public interface IRegionSelectorService
{
    Task<RegionSelectorResult> SelectRegion(Size minSelection);
}
