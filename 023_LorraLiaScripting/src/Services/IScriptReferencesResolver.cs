using System;
using LorraLia.Web.Repl.Services;
using TordaLor.Scaffolding;

namespace LorraLia.Scripting.Services
{
    /// <summary>
    /// Extends the base references resolver with the sets of namespaces and types that user scripts
    /// can use without declaring them.
    /// </summary>
    public interface IScriptReferencesResolver : ICsharpReferencesResolver
    {
        /// <summary>
        /// Some namespaces that are always known for user script, and compiled scripts does not need to include them
        /// </summary>
        IReadOnlyObservableCollection<string> WellKnownNamespaces { get; }
        
        /// <summary>
        /// The same as <see cref="WellKnownNamespaces"/>
        /// </summary>
        IReadOnlyObservableCollection<Type> WellKnownTypes { get;  }
    }
}
