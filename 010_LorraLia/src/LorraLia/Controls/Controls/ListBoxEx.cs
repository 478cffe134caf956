/*
 * ListBoxEx generates ListBoxItemEx containers and uses items that are already ListBoxItemEx
 * directly. Those containers let left and right mouse-down events keep routing after ListBoxItem's
 * own handling.
 */
using System.Windows;
using System.Windows.Controls;

namespace LorraLia.Controls.Controls
{
    public class ListBoxEx : ListBox
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ListBoxItemEx();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ListBoxItemEx;
        }
    }
    
    public class ListBoxItemEx : ListBoxItem
    {
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // The base handler runs first, then Handled is reset so outer handlers still fire.
            e.Handled = false;
        }
        
        protected override void OnMouseRightButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            e.Handled = false;
        }
    }
}
