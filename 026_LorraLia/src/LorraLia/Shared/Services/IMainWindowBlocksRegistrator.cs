/*
 * Places a view for type T into one main window area, with an optional data template key. The
 * areas are the status bar, title bar, tree header, and main or secondary panel. The returned
 * IDisposable is the handle for that placement.
 */
using System;

namespace LorraLia.Shared.Services;

public interface IMainWindowBlocksRegistrator
{
    IDisposable AddStatusBarItemLeft<T>(object dataTemplateKey = null);
    IDisposable AddStatusBarItemRight<T>(object dataTemplateKey = null);
    IDisposable AddTitleBarRightItem<T>(object dataTemplateKey = null); 
    IDisposable AddTitleBarLeftItem<T>(object dataTemplateKey = null); 
    IDisposable AddTreeHeaderItem<T>(object dataTemplateKey = null);
    IDisposable AddMainPanelItem<T>(object dataTemplateKey = null);
    IDisposable AddSecondaryPanelItem<T>(object dataTemplateKey = null);
}
