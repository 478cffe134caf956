/*
 * Describes a C# script. Its editable source sits beside the full generated code, and it exposes
 * referenced scripts, a compilation log and a state, raising change notifications.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace LorraLia.Scripting.Scaffolding;

public interface ICsharpScript: INotifyPropertyChanged
{
    string FullScriptCode { get; }
    
    string SourceCode { get; set; }
    
    IScriptContext ScriptContext { get; }
    
    string ScriptName { get; }
    
    /// <summary>
    /// Other scripts this one references, exposed read-only so callers can observe the list but not
    /// change it.
    /// </summary>
    ReadOnlyObservableCollection<ICsharpScript> ScriptReferences { get; }
    
    ReadOnlyObservableCollection<string> CompilationLog { get; }
    
    ScriptState State { get; }
}
