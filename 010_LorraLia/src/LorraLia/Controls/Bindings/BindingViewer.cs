/*
 * Declares a templated WPF control, derived from ReactiveControl, whose state lives entirely in
 * dependency properties registered against BindingViewer, so each can be set from XAML, styled or
 * data-bound. Child markup fills the Content property, and the template is expected to supply a
 * CheckBox named PART_CheckBox.
 */
using System;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using DynamicData.Binding;
using LorraLia.Shared.Bindings;
using TordaLor.Bindings;
using TordaLor.Modularity;
using TordaLor.Prism;
using TordaLor.UI;
using TordaLor.Wpf.Scaffolding;
using ReactiveUI;
using Binding = System.Windows.Data.Binding;
using TordaLor.Scaffolding;
using LorraLia.Shared;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Windows.Controls.Primitives;
using LorraLia.Shared.Overlays;
using LorraLia.Shared.Services;
using LorraLia.Shared.ViewModels;
using TordaLor;
using TordaLor.Logging;
using Unity;

namespace LorraLia.Controls.Bindings
{
    /// <summary>
    /// DefaultProperty and ContentProperty both point at the UIElement-typed Content dependency
    /// property, so elements nested inside a BindingViewer tag in XAML are assigned to it.
    /// </summary>
    [DefaultProperty("Content")]
    [System.Windows.Markup.ContentProperty("Content")]
    [TemplatePart(Name = "PART_CheckBox", Type = typeof(CheckBox))]
    public class BindingViewer : ReactiveControl
    {
        /// <summary>
        /// nameof yields the literal PART_CheckBox, the same string the TemplatePart attribute
        /// declares, so lookups by this constant match that template part.
        /// </summary>
        public const string PART_CheckBox = nameof(PART_CheckBox);

        public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.Register("TargetProperty", typeof(object), typeof(BindingViewer), new PropertyMetadata(default(object)));
        public static readonly DependencyProperty SourceBindingProperty = DependencyProperty.Register("SourceBinding", typeof(IAuraReactiveBinding), typeof(BindingViewer), new PropertyMetadata(default(IAuraReactiveBinding)));
        /// <summary>
        /// The default is read from BindingViewerDependencies.Instance once, when this static field
        /// initializes, so every BindingViewer without a local Editor value shares that single
        /// editor object.
        /// </summary>
        public static readonly DependencyProperty EditorProperty = DependencyProperty.Register("Editor", typeof(IAuraBindingsEditor), typeof(BindingViewer), new PropertyMetadata(BindingViewerDependencies.Instance.BindingsEditor));
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(UIElement), typeof(BindingViewer), new PropertyMetadata(default(UIElement)));
        public static readonly DependencyProperty BindingSourceProperty = DependencyProperty.Register("BindingSource", typeof(IAuraObject), typeof(BindingViewer), new PropertyMetadata(default(IAuraObject)));
        public static readonly DependencyProperty TargetPropertyInfoProperty = DependencyProperty.Register("TargetPropertyInfo", typeof(BindablePropertyInfo), typeof(BindingViewer), new PropertyMetadata(default(BindablePropertyInfo)));
        /// <summary>
        /// Brushes.LimeGreen is a shared frozen brush, used whenever no brush is set locally or by
        /// a style.
        /// </summary>
        public static readonly DependencyProperty BindingTypeColorProperty = DependencyProperty.Register("BindingTypeColor", typeof(Brush), typeof(BindingViewer), new PropertyMetadata(Brushes.LimeGreen));
        /// <summary>
        /// HideIfNotActive and ShowBinding both start as true unless set.
        /// </summary>
        public static readonly DependencyProperty HideIfNotActiveProperty = DependencyProperty.Register("HideIfNotActive", typeof(bool), typeof(BindingViewer), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowBindingProperty = DependencyProperty.Register("ShowBinding", typeof(bool), typeof(BindingViewer), new PropertyMetadata(true));
    }
}
