/*
 * Exposes observable lists of default references and scripting API types, plus adding references
 * by type.
 */
using System;
using DynamicData;
using LorraLia.Web.Repl;

namespace LorraLia.Scripting.Services;

public interface IDefaultReferencesProvider
{ 
    IObservableList<ReferenceDescriptor> References { get; }
    IObservableList<Type> ScriptingApiTypes { get; }
    
    void AddReference(params Type[] types);
}
