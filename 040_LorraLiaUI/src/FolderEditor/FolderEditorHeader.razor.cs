/*
 * Supplies the header markup with a two-option segmented choice of folder permissions.
 */
using AntDesign;
using LorraLia.Shared.Metadata;
using LorraLia.UI.AuraTree.ViewModels;
using LorraLia.UI.Core.Views;
using LorraLia.UI.FolderEditor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Scaffolding;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Policy;

namespace LorraLia.UI.FolderEditor;

public partial class FolderEditorHeader : BlazorReactiveComponent
{
    public IReadOnlyList<SegmentedOption<AuraItemPermissions>> PermissionOptions { get; } 
        =
    [
        new SegmentedOption<AuraItemPermissions>
        {
            // Readable carries AuraItemPermissions.None and Editable carries All, so a selection
            // yields only one of these two values; any other permission value matches neither
            // option.
            Value = AuraItemPermissions.None,
            Disabled = false,
            Label = "Readable"
        },
        new SegmentedOption<AuraItemPermissions>
        {
            Value = AuraItemPermissions.All,
            Disabled = false,
            Label = "Editable"
        }
    ];
}
