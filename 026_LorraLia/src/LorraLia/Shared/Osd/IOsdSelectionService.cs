/*
 * Asynchronous pickers for a window, region, point or color. The last three take an optional
 * target window, which is null by default.
 */
using System.Threading.Tasks;
using TordaLor.Native;

namespace LorraLia.Shared.Osd;

public interface IOsdSelectionService
{
    Task<IWindowHandle> PickWindow();
    Task<OsdRegionSelectionResult> PickRegion(IWindowHandle targetWindow = null);
    Task<OsdPointSelectionResult> PickPoint(IWindowHandle targetWindow = null);
    Task<OsdColorSelectionResult> PickColor(IWindowHandle targetWindow = null);
}
