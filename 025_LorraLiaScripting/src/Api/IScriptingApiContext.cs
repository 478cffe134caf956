using System.Reactive.Disposables;
using LorraLia.Shared.Model;
using Unity;
using Microsoft.CodeAnalysis;

namespace LorraLia.Scripting.Api;

/// <summary>
/// Context of API wrapper, provided by execution kernel
/// </summary>
public interface IScriptingApiContext
{
    /// <summary>
    /// Roslyn document and solution of the script that is running.
    /// </summary>
    DocumentId ScriptDocumentId { get; }
    Solution Solution { get; }

    /// <summary>
    /// Container used to resolve the services this API exposes.
    /// </summary>
    IUnityContainer Container { get; }

    /// <summary>
    /// Together with the project version stamp, this identifies which build of the script the
    /// context belongs to.
    /// </summary>
    int WorkspaceVersion { get; }

    VersionStamp ProjectVersionStamp { get; }

    /// <summary>
    /// Disposed together with the context; this is where API resources go.
    /// </summary>
    CompositeDisposable Anchors { get; }
}
