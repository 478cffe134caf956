/*
 * Abstract base for aura property records. It holds the bindings and the id, and leaves the
 * version to each subclass. Subclasses can override FormatToString and still call it to keep Id in
 * the output.
 */
using System;
using Newtonsoft.Json;
using TordaLor;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using LorraLia.Shared.Bindings;

namespace LorraLia.Shared.Model
{
    public abstract record AuraPropertiesBase : IAuraProperties
    {
        public AuraBindingProperties[] Bindings { get; set; }

        public string Id { get; set; }

        public abstract int Version { get; set; }

        protected virtual void FormatToString(ToStringBuilder builder)
        {
            builder.TryAdd(nameof(Id), Id);
        }
    }
}
