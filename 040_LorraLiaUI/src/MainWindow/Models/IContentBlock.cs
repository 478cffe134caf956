/*
 * Contracts for main-window content: a named, selectable, disposable block with content and its
 * template, and a lighter type-and-template-key form.
 */
using System;
using System.Windows;
using LorraLia.Shared;
using TordaLor.Common;
using TordaLor.Scaffolding;

namespace LorraLia.UI.MainWindow.Models;

public interface IContentBlock : IDisposableReactiveObject, IHasName, ICanBeSelected
{
    object Content { get; }
    DataTemplate ContentTemplate { get; }
}

public interface IImmaterialContentBlock
{
    Type ContentType { get; }
    object DataTemplateKey { get; }
}
