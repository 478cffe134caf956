/*
 * Named, described aura object that can be minimized or ignored and shows a read-only name suffix.
 */
using System.ComponentModel.DataAnnotations;
using TordaLor.Scaffolding;

namespace LorraLia.Shared;

public interface IAuraEntity : IAuraObject,
    ICanSetName, ICanSetDescription
{
    bool IsMinimized { get; set; }
    bool IsIgnored { get; set; }
    string NameSuffix { get; }
}
