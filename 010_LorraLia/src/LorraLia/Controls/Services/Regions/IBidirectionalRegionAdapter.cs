/*
 * Adds a settable reactive Input rectangle to IRegionAdapter.
 */
using System.Reactive;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.Controls.Services.Regions;

public interface IBidirectionalRegionAdapter : IRegionAdapter
{
    ReactiveRectangle Input { get; set; }
}
