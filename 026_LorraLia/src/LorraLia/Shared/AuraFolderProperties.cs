/*
 * Sealed record describing a folder by path, name, expanded state, edit mode, creation time and
 * version. FullPath is a JSON-ignored view that joins Path and Name on read and splits them on
 * write. New instances start expanded at version 1.
 */
using System;
using LorraLia.Shared.Model;
using TordaLor;
using Newtonsoft.Json;

#nullable enable

namespace LorraLia.Shared
{
    public sealed record AuraFolderProperties : AuraPropertiesBase, IHasTimestamp, ICanSetPath
    {
        private string? path;
        private string? name;
        private bool isExpanded;
        private AuraEditMode editMode;
        private System.DateTime createdAt;
        private int version;

        public AuraFolderProperties()
        {
            IsExpanded = true;
            Version = 1;
        }

        [JsonIgnore]
        public string FullPath
        {
            // Example: Path "a/b" and Name "c" give "a/b/c". If both are null, the result is "".
            get => System.IO.Path.Combine(Path ?? string.Empty, Name ?? string.Empty);
            set
            {
                // Example: setting "a/b/c" stores Path "a/b" and Name "c". A value ending in a
                // separator leaves Name empty.
                Path = System.IO.Path.GetDirectoryName(value ?? string.Empty);
                Name = System.IO.Path.GetFileName(value ?? string.Empty);
            }
        }

        public string? Path
        {
            get => path;
            set => path = value;
        }

        public string? Name
        {
            get => name;
            set => name = value;
        }

        public bool IsExpanded
        {
            get => isExpanded;
            set => isExpanded = value;
        }

        public AuraEditMode EditMode
        {
            get => editMode;
            set => editMode = value;
        }

        public System.DateTime CreatedAt
        {
            get => createdAt;
            set => createdAt = value;
        }

        /// <summary>
        /// True when Path or Name is non-empty, so a fresh instance is invalid.
        /// </summary>
        [JsonIgnore]
        public bool IsValid => !string.IsNullOrEmpty(FullPath);

        /// <summary>
        /// Stored in its own field; the constructor sets it to 1.
        /// </summary>
        public override int Version
        {
            get => version;
            set => version = value;
        }
    }
}
