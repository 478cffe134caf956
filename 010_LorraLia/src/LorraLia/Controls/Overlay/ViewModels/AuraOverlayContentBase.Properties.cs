using TordaLor.Scaffolding;

namespace LorraLia.Controls.Overlay.ViewModels;

public abstract partial class AuraOverlayContentBase
{
    private readonly PropertyStore lazy;

    protected AuraOverlayContentBase()
    {
        lazy = new PropertyStore(RaisePropertyChanged);
    }
}
