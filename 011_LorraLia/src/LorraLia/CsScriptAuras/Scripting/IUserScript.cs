using System.Collections.ObjectModel;

namespace LorraLia.CsScriptAuras.Scripting;

/// <summary>
/// A script whose source is compiled together with the scripts it references.
/// </summary>
public interface IUserScript
{
    string ScriptName { get; }

    string SourceCode { get; }

    ReadOnlyObservableCollection<IUserScript> ScriptReferences { get; }
}
