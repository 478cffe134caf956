/*
 * AvalonEdit text editor that copies its Text into a two-way-bindable TextContent dependency
 * property after every edit, so a view model can receive the editor's content through an ordinary
 * binding. The other dependency properties (completion data, the expand, toolbar and auto-scroll
 * flags) are stored values behind the usual GetValue/SetValue wrappers. The class also implements
 * INotifyPropertyChanged through a protected helper that raises the event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using LogManager = log4net.LogManager;
using TordaLor.Wpf.Scaffolding;

namespace LorraLia.Controls.Controls;

public class ExtendedTextEditor : TextEditor, INotifyPropertyChanged
{
    /// <summary>
    /// Registered with BindsTwoWayByDefault, so a binding written without an explicit Mode already
    /// pushes edits back to its source.
    /// </summary>
    public static readonly DependencyProperty TextContentProperty = DependencyProperty.Register(
        nameof(TextContent), typeof(string), typeof(ExtendedTextEditor),
        new FrameworkPropertyMetadata(default(string)) {BindsTwoWayByDefault = true});

    public static readonly DependencyProperty AutoCompletionDataProperty = DependencyProperty.Register(
        nameof(AutoCompletionData), typeof(IEnumerable<ICompletionData>), typeof(ExtendedTextEditor),
        new PropertyMetadata(default(IEnumerable<ICompletionData>)));

    public static readonly DependencyProperty ExpandEditorProperty = DependencyProperty.Register(
        nameof(ExpandEditor), typeof(bool), typeof(ExtendedTextEditor),
        new PropertyMetadata(default(bool)));

    public static readonly DependencyProperty ShowToolbarProperty = DependencyProperty.Register(
        nameof(ShowToolbar), typeof(bool), typeof(ExtendedTextEditor),
        new PropertyMetadata(default(bool)));

    public static readonly DependencyProperty AutoScrollToEndProperty = DependencyProperty.Register(
        nameof(AutoScrollToEnd), typeof(bool), typeof(ExtendedTextEditor),
        new PropertyMetadata(default(bool)));

    public bool AutoScrollToEnd
    {
        get => (bool) GetValue(AutoScrollToEndProperty);
        set => SetValue(AutoScrollToEndProperty, value);
    }

    public bool ShowToolbar
    {
        get => (bool) GetValue(ShowToolbarProperty);
        set => SetValue(ShowToolbarProperty, value);
    }
    
    public event PropertyChangedEventHandler PropertyChanged;

    public new ICommand IncreaseFontSize { get; }

    public new ICommand DecreaseFontSize { get; }

    public string TextContent
    {
        get => (string) GetValue(TextContentProperty);
        set => SetValue(TextContentProperty, value);
    }

    public bool ExpandEditor
    {
        get => (bool) GetValue(ExpandEditorProperty);
        set => SetValue(ExpandEditorProperty, value);
    }

    public IEnumerable<ICompletionData> AutoCompletionData
    {
        get =>
            (IEnumerable<ICompletionData>) GetValue(
                AutoCompletionDataProperty);
        set { SetValue(AutoCompletionDataProperty, value); }
    }

    /// <summary>
    /// Handles the direction from editor to property: each text change copies the whole current
    /// Text into TextContent.
    /// </summary>
    protected override void OnTextChanged(EventArgs e)
    {
        // SetCurrentValue rather than SetValue keeps any binding on TextContent in place instead
        // of replacing it with a local value. Running it before the base call means handlers of
        // the TextChanged event raised there already see the new TextContent.
        SetCurrentValue(TextContentProperty, Text);
        base.OnTextChanged(e);
    }

    /// <summary>
    /// CallerMemberName fills propertyName with the calling member's name when a property setter
    /// calls this without an argument.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
