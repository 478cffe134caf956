using System;
using System.Collections.Generic;
using System.Linq;
using LorraLia.Shared.Variables;
using Unity;

namespace LorraLia.Shared.Services;

/// <summary>
/// Holds the types registered through IAuraRegistrator and builds them as IAuraObjectFactory. A model is
/// known by its properties type (the T of IAuraObject&lt;T&gt;), so stored properties find the model they
/// were saved from; editors are known by model type, proxies by the model type they stand in for.
/// Instances come from the container. The types are registered while the modules load at start.
/// </summary>
public sealed class AuraRegistrator : IAuraRegistrator, IAuraObjectFactory
{
    private readonly IUnityContainer container;
    private readonly Dictionary<Type, Type> modelTypeByPropertiesType = new();
    private readonly Dictionary<Type, Type> editorTypeByModelType = new();
    private readonly Dictionary<Type, Type> proxyTypeByModelType = new();
    private readonly HashSet<Type> variableEditorTypes = new();

    public AuraRegistrator(IUnityContainer container)
    {
        this.container = container;
    }

    public IEnumerable<Type> ModelTypes => modelTypeByPropertiesType.Values;

    public void Register<TAuraModelEditor, TAuraModel>()
        where TAuraModelEditor : IAuraPropertiesEditor<TAuraModel>
        where TAuraModel : IAuraObject
    {
        Register<TAuraModel>();
        editorTypeByModelType[typeof(TAuraModel)] = typeof(TAuraModelEditor);
    }

    public void Register<TAuraModel>() where TAuraModel : IAuraObject
    {
        var propertiesType = typeof(TAuraModel).GetInterfaces()
            .Where(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IAuraObject<>))
            .Select(x => x.GetGenericArguments()[0])
            .FirstOrDefault() ?? throw new ArgumentException($"Model {typeof(TAuraModel)} does not name its properties type through {typeof(IAuraObject<>)}");
        modelTypeByPropertiesType[propertiesType] = typeof(TAuraModel);
    }

    public void RegisterProxy<TAuraModel, TProxy>() where TAuraModel : IAuraObject where TProxy : TAuraModel
    {
        proxyTypeByModelType[typeof(TAuraModel)] = typeof(TProxy);
    }

    public void RegisterVariableEditor<TAuraVariableEditor>() where TAuraVariableEditor : IDefaultVariableEditor
    {
        variableEditorTypes.Add(typeof(TAuraVariableEditor));
    }

    public IDefaultVariableEditor CreateVariableEditor(Type modelType)
    {
        if (!variableEditorTypes.Contains(modelType))
        {
            throw new ArgumentException($"Variable editor {modelType} is not registered");
        }

        return (IDefaultVariableEditor) container.Resolve(modelType);
    }

    public TAuraBaseType CreateProxy<TAuraBaseType>(IAuraProperties properties) where TAuraBaseType : IAuraObject
    {
        if (!proxyTypeByModelType.TryGetValue(typeof(TAuraBaseType), out var proxyType))
        {
            throw new ArgumentException($"No proxy is registered for {typeof(TAuraBaseType)}");
        }

        var proxy = (TAuraBaseType) container.Resolve(proxyType);
        proxy.Properties = properties;
        return proxy;
    }

    public TAuraBaseType CreateModel<TAuraBaseType>(Type auraModelType) where TAuraBaseType : IAuraObject
    {
        return (TAuraBaseType) container.Resolve(auraModelType);
    }

    /// <summary>
    /// The model registered for the type of the properties, loaded from them.
    /// </summary>
    public TAuraBaseType CreateModel<TAuraBaseType>(IAuraProperties properties) where TAuraBaseType : IAuraObject
    {
        if (!modelTypeByPropertiesType.TryGetValue(properties.GetType(), out var modelType))
        {
            throw new ArgumentException($"No model is registered for properties {properties.GetType()}");
        }

        var model = CreateModel<TAuraBaseType>(modelType);
        model.Properties = properties;
        return model;
    }

    public bool CanCreateModel(IAuraProperties properties)
    {
        return properties != null && modelTypeByPropertiesType.ContainsKey(properties.GetType());
    }

    public IAuraPropertiesEditor CreateEditor(IAuraObject model)
    {
        var editor = CreateEditor(model.GetType());
        editor.Source = model;
        return editor;
    }

    public IAuraPropertiesEditor CreateEditor(Type modelType)
    {
        if (!editorTypeByModelType.TryGetValue(modelType, out var editorType))
        {
            throw new ArgumentException($"No editor is registered for {modelType}");
        }

        return (IAuraPropertiesEditor) container.Resolve(editorType);
    }
}
