using LorraLia.Shared.Scaffolding;

namespace LorraLia.Controls.Converters;

public sealed partial class ImageSharpToWpfColorConverter
{
    public ImageSharpToWpfColorConverter() : base(x => x.ToWpfColor(), x => x.ToSharpColor())
    {
    }
}
