/*
 * Action holding an editable list of child actions. Add and Remove are redeclared as single
 * members.
 */
using System.ComponentModel.DataAnnotations;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Actions;

public interface IComplexAuraAction : IComplexAuraList<IAuraAction>,
    ISourceListEx<IAuraAction>
{
    new void Add(IAuraAction action);
    
    new bool Remove(IAuraAction action);
}
