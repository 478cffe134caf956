using TordaLor.Native;

namespace LorraLia.OpenCVAuras.Scripting;

/// <summary>
/// What an accessor captures: the target window, or the whole screen when it is null.
/// </summary>
public sealed record ComputerVisionAccessorArgs
{
    public IWindowHandle TargetWindow { get; init; }
}
