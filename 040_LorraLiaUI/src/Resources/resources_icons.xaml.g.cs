#pragma warning disable 1591

namespace LorraLia.UI.Resources {
    
    
    /// <summary>
    /// resources_icons
    /// </summary>
    public class resources_icons_xaml : TordaLor.UI.SharedResourceDictionary {
    }
}
