/*
 * Describes an overlay item rendered from a view type and data context, with fluent With methods
 * that set one property and return this.
 */
using System;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.ScreenOverlay;

public interface IOnScreenRazor : IOnScreenObject, IDisposableReactiveObject
{
    Type ViewType { get; set; }
    
    object DataContext { get; set; }
    
    IOnScreenRazor WithViewType(Type viewType)
    {
        ViewType = viewType;
        return this;
    }
    
    IOnScreenRazor WithViewDataContext(object viewDataContext)
    {
        DataContext = viewDataContext;
        return this;
    }
}
