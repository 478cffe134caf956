/*
 * Pairs a settable binary resource reference with a read-only BitmapSource exposed alongside it.
 */
using TordaLor.Modularity;

namespace LorraLia.Controls.Scaffolding
{
    public interface IImageBinaryResourceAccessor
    {
        BinaryResourceRef ImageData { get; set; }
        System.Windows.Media.Imaging.BitmapSource Image { get; }        
    }
}
