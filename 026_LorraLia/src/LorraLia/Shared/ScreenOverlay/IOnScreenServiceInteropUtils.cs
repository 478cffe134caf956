/*
 * Asynchronously pushes the position, size or opacity of a Blazor ElementReference, with one task
 * per property update.
 */
using System.Drawing;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace LorraLia.Shared.ScreenOverlay;

public interface IOnScreenServiceInteropUtils
{
    Task UpdateElementPosition(ElementReference elementRef, Point point);
    Task UpdateElementSize(ElementReference elementRef, Size size);
    Task UpdateElementOpacity(ElementReference elementRef, float opacity);
}
