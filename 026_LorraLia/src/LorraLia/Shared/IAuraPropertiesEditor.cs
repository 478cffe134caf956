/*
 * Editor around a reactive source object, with a maximized flag and a minimum height. The generic
 * form narrows Source to one type.
 */
using TordaLor.Scaffolding;

namespace LorraLia.Shared;

public interface IAuraPropertiesEditor : IDisposableReactiveObject
{
    IDisposableReactiveObject Source { get; set; }
    
    bool IsMaximized { get; set; }
    
    double MinHeight { get; }
}

public interface IAuraPropertiesEditor<T> : IAuraPropertiesEditor
    where T : IDisposableReactiveObject
{
    new T Source { get; set; }
}
