/*
 * Read-only view of an item's naming, location, identity and version; the contract exposes getters
 * only.
 */
using System;
using System.IO;
using System.Reactive.Linq;
using JetBrains.Annotations;
using Newtonsoft.Json;
using TordaLor.Scaffolding;

namespace LorraLia.UI.Core.Models;

public interface IEyeItemProperties
{
    string Name { get; }
    string Path { get; }
    string FullPath { get; }
    string Id { get; }
    int Version { get; }
}
