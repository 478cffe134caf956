/*
 * Registers models, optionally each with its properties editor. It also adds proxy types for
 * models and registers variable editors.
 */
using LorraLia.Shared.Variables;

namespace LorraLia.Shared.Services;

public interface IAuraRegistrator
{
    void Register<TAuraModelEditor, TAuraModel>()
        where TAuraModelEditor : IAuraPropertiesEditor<TAuraModel>
        where TAuraModel : IAuraObject;

    void Register<TAuraModel>() where TAuraModel : IAuraObject;
    /// <summary>
    /// The TProxy : TAuraModel constraint means a proxy can be used wherever the model type is
    /// expected.
    /// </summary>
    void RegisterProxy<TAuraModel, TProxy>() where TAuraModel : IAuraObject where TProxy : TAuraModel;
    void RegisterVariableEditor<TAuraVariableEditor>() where TAuraVariableEditor : IDefaultVariableEditor;
}
