/*
 * Older script contract: editable SourceCode and read-only FullScriptCode, a context, referenced
 * scripts, a compilation log and a state, all with change notifications.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace LorraLia.Scripting.Scaffolding
{
    public interface ILegacyCsharpScript : INotifyPropertyChanged
    {
        string FullScriptCode { get; }

        string SourceCode { get; set; }

        ILegacyScriptContext ScriptContext { get; }

        string ScriptName { get; }

        ReadOnlyObservableCollection<ILegacyCsharpScript> ScriptReferences { get; }

        ReadOnlyObservableCollection<string> CompilationLog { get; }
        
        ScriptState State { get; }
    }
}
