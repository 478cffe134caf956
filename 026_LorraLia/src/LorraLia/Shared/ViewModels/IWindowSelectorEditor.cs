/*
 * Editor over an IWindowSelector source, with a set-window command, a read-only flag and a stream
 * of target changes made by the user.
 */
using System;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.ViewModels;

public interface IWindowSelectorEditor : IDisposableReactiveObject
{
    IWindowSelector Source { get; set; }
    
    IObservable<WindowMatchExpression> WhenChangedByUser { get; }
    
    public ICommandWrapper SetWindowCommand { get; }   
    
    public bool IsReadOnly { get; set; }
}
