/*
 * Holds two values of independent generic types as a ReactiveUI object. Each setter stores a new
 * value and notifies observers only when it differs from the current one.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Markup;
using System.Windows.Threading;
using ReactiveUI;

namespace TordaLor.Scaffolding.WPF;

internal sealed class Pair<TItem1, TItem2> : ReactiveObject
{
    private TItem1 item1;
    private TItem2 item2;
 
    public TItem1 Item1
    {
        get => item1;
        set => this.RaiseAndSetIfChanged(ref item1, value);
    }
 
    public TItem2 Item2
    {
        get => item2;
        set => this.RaiseAndSetIfChanged(ref item2, value);
    }
}
