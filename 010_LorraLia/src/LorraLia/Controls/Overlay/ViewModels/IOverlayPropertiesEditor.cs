/*
 * Declares a generic properties editor for any IAuraOverlay type, grouping a link editor, an icon
 * preview, command wrappers for icon, minimum and maximum size handling, two rectangles, and three
 * settable show flags.
 */
using LorraLia.Controls.Scaffolding;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Overlays;
using LorraLia.Shared.Services;
using LorraLia.Shared.ViewModels;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.Controls.Overlay.ViewModels
{
    public interface IOverlayPropertiesEditor<TOverlay> : IAuraPropertiesEditor<TOverlay> where TOverlay: IAuraOverlay
    {
        IAuraListStateEvaluatorEditor OverlayPositionLinkEditor { get; }

        System.Windows.Media.Imaging.BitmapSource WindowIconFilePreview { get; }

        ICommandWrapper OpenWindowIconFileSelectorCommand { get; }
        
        ICommandWrapper ResetWindowIconCommand { get; }

        ICommandWrapper ResetMinSizeCommand { get; }
        
        ICommandWrapper ResetMaxSizeCommand { get; }

        ICommandWrapper PickMinSizeCommand { get; }

        ICommandWrapper PickMaxSizeCommand { get; }
        
        /// <summary>
        /// MinSize and MaxSize are get-only, so callers cannot swap the ReactiveRectangle instances
        /// through this interface.
        /// </summary>
        ReactiveRectangle MinSize { get; }
        
        ReactiveRectangle MaxSize { get; }

        /// <summary>
        /// The three Show flags are the only writable members.
        /// </summary>
        bool ShowPosition { get; set; }
        
        bool ShowVisualSettings { get; set; }
        
        bool ShowWindowSettings { get; set; }
    }
}
