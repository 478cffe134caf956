/*
 * Scripting entry point for experimental computer-vision access to the screen, a window, or
 * explicit arguments, with an uncached variant.
 */
using System;
using LorraLia.Scripting.Api;
using TordaLor.Native;

namespace LorraLia.OpenCVAuras.Scripting;

public interface IComputerVisionExperimentalScriptingApi : IScriptingApi, IDisposable
{
    IComputerVisionExperimentalScriptingApi WithoutCaching();

    ICvAccessor ForScreen();
    
    ICvAccessor ForWindow(IWindowHandle targetWindow);

    ICvAccessor For(ComputerVisionAccessorArgs args);
}
