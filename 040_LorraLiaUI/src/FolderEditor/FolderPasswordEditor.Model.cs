using Microsoft.AspNetCore.Components.Forms;

namespace LorraLia.UI.FolderEditor;

/// <summary>
/// The form half of the password editor: the password entered in the form and the EditContext over it.
/// </summary>
public partial class FolderPasswordEditor
{
    private readonly EditContext editContext;

    public FolderPasswordEditor()
    {
        editContext = new EditContext(Model);
    }

    public new PasswordForm Model { get; } = new();

    public sealed class PasswordForm
    {
        public string Password { get; set; }
    }
}
