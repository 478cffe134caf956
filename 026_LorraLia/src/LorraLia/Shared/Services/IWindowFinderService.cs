/*
 * Asynchronously picks a window, with a flag for minimizing the active window.
 */
using System.Threading.Tasks;

using TordaLor.UI;

namespace LorraLia.Shared.Services;

public interface IWindowFinderService
{
    Task<WindowFinderMatch> PickWindow(bool minimizeActiveWindow);
}
