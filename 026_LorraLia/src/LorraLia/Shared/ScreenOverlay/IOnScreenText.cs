/*
 * An on-screen object that carries settable text.
 */
using TordaLor.Scaffolding;

namespace LorraLia.Shared.ScreenOverlay;

public interface IOnScreenText : IOnScreenObject
{
    public string Text { get; set; }
}
