/*
 * Holds the editor font size; the container registration shares one instance per container.
 */
using TordaLor.Scaffolding;

namespace LorraLia.Controls.Settings;

public partial class TextEditorSettings : LazyReactiveObject<TextEditorSettings>
{
    public int FontSize
    {
        get => lazy.Get<int>();
        set => lazy.Set(value);
    }
}
