using TordaLor.Scaffolding;

namespace LorraLia.Controls.Settings;

public partial class TextEditorSettings
{
    private readonly PropertyStore lazy;

    public TextEditorSettings()
    {
        lazy = new PropertyStore(RaisePropertyChanged);
    }
}
