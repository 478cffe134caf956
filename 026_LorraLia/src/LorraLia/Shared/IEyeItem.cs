/*
 * Tree item of auras: parent folder, enabled state, depth and the trigger group of enabling
 * conditions.
 */
using System.ComponentModel.DataAnnotations;
using LorraLia.Shared.Model;
using LorraLia.Shared.Triggers;
using TordaLor.Common;
using TordaLor.Scaffolding;

namespace LorraLia.Shared;

public interface IEyeItem : IAuraObject, IEyeContext, IAuraContainer, ICanBeSelected
{
    IFolder ParentFolder { get; }
    
    bool IsEnabled { get; }
    
    int Depth { get; }
    
    IComplexAuraTrigger EnablingConditions { get; }
}
