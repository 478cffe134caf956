using System.IO;
using System.Threading.Tasks;
using FluentValidation;
using LorraLia.Blazor.Shared.Services;
using LorraLia.Shared.Sharing;
using Microsoft.AspNetCore.Components.Forms;
using TordaLor.IO;

namespace LorraLia.UI.Sharing;

/// <summary>
/// The rules of a pack's settings (PackConfigValidator of the pack screens; the pack view model checks them before
/// it packs) and the folder picker of the pack screens.
/// </summary>
public static class PackConfigValidation
{
    /// <summary>
    /// A target folder (PickTargetDirectoryCommand) and an application name that can name the pack's start file.
    /// </summary>
    public static InlineValidator<IPackConfigEditorContext> CreateValidator() => new()
    {
        v => v.RuleFor(x => x.TargetDirectory).Must(x => x is { IsEmpty: false }).WithMessage("Choose the folder to pack into"),
        v => v.RuleFor(x => x.ApplicationName)
            .Must(x => !string.IsNullOrWhiteSpace(x) && x.IndexOfAny(Path.GetInvalidFileNameChars()) < 0)
            .WithMessage("Give the application a name that can name a file")
    };

    /// <summary>
    /// Validates the edit context's model; its messages replace those of the store. True when valid.
    /// </summary>
    public static bool Validate(this InlineValidator<IPackConfigEditorContext> validator, EditContext editContext, ValidationMessageStore store)
    {
        store.Clear();
        var result = validator.Validate((IPackConfigEditorContext) editContext.Model);
        foreach (var error in result.Errors)
        {
            store.Add(editContext.Field(error.PropertyName), error.ErrorMessage);
        }

        editContext.NotifyValidationStateChanged();
        return result.IsValid;
    }

    /// <summary>
    /// Asks for the target folder (007's folder dialog, Windows only); a cancelled dialog leaves it as it is.
    /// </summary>
    public static async Task PickTargetDirectory(this IBlazorFolderBrowserDialog dialog, IPackConfigEditorContext context)
    {
        dialog.Title = "Folder to pack into";
        dialog.SelectedPath = context.TargetDirectory?.FullName;
        var folder = await dialog.ShowDialog();
        if (folder != null)
        {
            context.TargetDirectory = new OSPath(folder.FullName);
        }
    }
}
