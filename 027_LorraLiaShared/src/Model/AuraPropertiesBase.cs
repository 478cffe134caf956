using System;
using Newtonsoft.Json;
using TordaLor;
using TordaLor.Modularity;
using LorraLia.Shared.Bindings;

namespace LorraLia.Shared.Model
{
    public abstract record AuraPropertiesBase : IAuraProperties
    {
        public AuraBindingProperties[] Bindings { get; set; }

        public string Id { get; set; }

        /// <summary>
        /// Abstract so that each derived record decides how its version is stored.
        /// </summary>
        public abstract int Version { get; set; }
    }
}
