/*
 * Shared base for item properties: naming, paths, creation time, enabling conditions and
 * validation flags. Derived records can override the validity checks.
 */
using System;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.UI.Prism.Modularity;
using Newtonsoft.Json;
using TordaLor.Modularity;

namespace LorraLia.UI.Core.Models;

public abstract record EyeItemProperties : AuraPropertiesBase, IHasPath, ICanSetPath, IHasTimestamp, ICanSetTimestamp, IHasName, IHasValidation, IEyeItemProperties
{
    /// <summary>
    /// Kept out of JSON, so it is not saved with the item.
    /// </summary>
    [JsonIgnore]
    public string FullPath { get; set; }

    public string Name { get; set; }

    public string Path { get; set; }
    public DateTime CreatedAt { get; set; }

    public AuraTriggerListConfig EnablingConditions { get; set; }

    /// <summary>
    /// Defaults to true; derived records may narrow it.
    /// </summary>
    [JsonIgnore]
    public virtual bool IsValid => true;

    /// <summary>
    /// An id that is null, empty or only whitespace counts as invalid.
    /// </summary>
    [JsonIgnore]
    public virtual bool HasValidId => !string.IsNullOrWhiteSpace(Id);

    public override string ToString()
    {
        return $"[{Id}] {Name}";
    }
}
