/*
 * Disposable scripting API that creates on-screen canvases.
 */
using System;
using LorraLia.Scripting.Api;
using LorraLia.Shared.ScreenOverlay;

namespace LorraLia.Shared.Scripting;

public interface IOnScreenCanvasScriptingApi : IScriptingApi, IDisposable
{
    IOnScreenCanvas Create();
}
