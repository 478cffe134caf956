/*
 * Code-behind for a password form that exposes the password read from Model and the form's
 * EditContext held in editContext.
 */
using LorraLia.Shared.Metadata;
using LorraLia.UI.AuraTree.ViewModels;
using LorraLia.UI.Core.Views;
using LorraLia.UI.FolderEditor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Scaffolding;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace LorraLia.UI.FolderEditor;

public partial class FolderPasswordEditor : BlazorReactiveComponent
{
    /// <summary>
    /// Reads through to Model on every access, so it returns whatever the model holds at that
    /// moment.
    /// </summary>
    public string Password => Model.Password;

    public EditContext EditContextRef => editContext;

    protected override async Task OnAfterFirstRenderAsync()
    {
    }
}
