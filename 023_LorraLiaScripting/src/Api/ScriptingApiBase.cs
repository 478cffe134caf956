/*
 * Base for script APIs: Unity injects Context, and the protected helpers derive the shared
 * services and the aura or folder context from it.
 */
using System.ComponentModel;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;
using Unity.Resolution;
using LorraLia.Shared;
using LorraLia.Shared.Model;

namespace LorraLia.Scripting.Api;

public abstract class ScriptingApiBase : DisposableReactiveObjectWithLogger, IScriptingApi
{
    protected IEyeSharedServices Services => Context?.EyeSharedServices;
    /// <summary>
    /// An IAuraContext is used as is, and an IAura yields its Model; anything else, or a null
    /// Context, gives null.
    /// </summary>
    protected IAuraContext AuraContext => Context as IAuraContext ?? (Context as IAura)?.Model;
    protected IFolderContext FolderContext => Context as IFolderContext;

    [Dependency]
    [Bindable(false)]
    public IEyeContext Context { get; init; }
    public virtual string Name { get; }
}
