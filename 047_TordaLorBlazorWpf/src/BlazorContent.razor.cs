/*
 * Builds a WPF view from a XAML template and places it in the Blazor host control. A pending view
 * type is consumed once per assignment: the host is sized and given the view model as data
 * context. A UserControl is then parsed whose local namespace points at that type's namespace and
 * assembly. Its inner ContentControl receives the type through PropertyBinder, and parse or setup
 * failures are logged instead of thrown.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using PropertyBinder = TordaLor.UI.PropertyBinder;

namespace TordaLor.Blazor.Wpf;

public partial class BlazorContent : BlazorReactiveComponent
{
    public Type ViewType { get; private set; }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        var viewType = ViewType;
        if (viewType == null)
        {
            return;
        }
        // Cleared before building so later parameter updates return early until a new type is
        // assigned.
        ViewType = null;
        var model = ViewModel;
        var host = (ContentControl?)BlazorUtilities.Host;

        host.Width = 600;
        host.Height = 400;
        host.HorizontalContentAlignment = HorizontalAlignment.Stretch;
        host.VerticalContentAlignment = VerticalAlignment.Stretch;

        // The template's inner ContentControl binds DataContext to {Binding}, so it picks up this
        // model.
        host.DataContext = model;

        try
        {
            // Doubled braces become single braces after formatting, keeping the markup extensions
            // intact, while {0} and {1} fill in the type's namespace and assembly name.
            var view = (UserControl)XamlReader.Parse(StringExtensions.FormatInvariant(
                """
                <UserControl xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                    xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml"
                    xmlns:controls="clr-namespace:TordaLor.Wpf.Controls;assembly=TordaLor.Wpf"
                    xmlns:local="clr-namespace:{0};assembly={1}"
                    Width="600" Height="400" 
                    HorizontalContentAlignment="Stretch" 
                    VerticalContentAlignment="Stretch">
                    <UserControl.Resources>
                        <ResourceDictionary Source="pack://application:,,,/TordaLor.Wpf;component/Tooltips.xaml" />
                    </UserControl.Resources>
                    <ContentControl x:Name="Content" ContentTemplate="{{DynamicResource ContentViewCompact}}" DataContext="{{Binding}}" />
                </UserControl>
                """, viewType.Namespace, viewType.Assembly.GetName().Name));

            // Looks up the element declared with x:Name="Content" in the template.
            var content = LogicalTreeHelper.FindLogicalNode(view, "Content");
            PropertyBinder.For(content)
                .ElementOfType<ContentControl>()
                .Property<object>(x => x.Content)
                .Set(viewType);

            host.Content = view;
        }
        catch (Exception ex)
        {
            // On failure the host keeps its previous content, though its size and data context
            // have already changed.
            log.Error($"Failed to create view of type {viewType}", ex);
        }
    }
}
