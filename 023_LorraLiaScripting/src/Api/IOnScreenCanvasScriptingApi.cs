/*
 * Declares a scripting API whose Create method returns an on-screen canvas.
 */
using LorraLia.Shared.ScreenOverlay;

namespace LorraLia.Scripting.Api;

public interface IOnScreenCanvasScriptingApi : IScriptingApi
{
    IOnScreenCanvas Create();
}
