/*
 * Code-behind for the updater's MahApps Metro window, which also acts as its own
 * IWindowViewController, so a view model can minimize it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using MahApps.Metro.Controls;
using TordaLor.Native;

namespace TordaLor.Squirrel.Updater
{
    internal sealed partial class UpdaterWindow : MetroWindow, IWindowViewController
    {
        public UpdaterWindow()
        {
            InitializeComponent();
            Closed += OnClosed;
            Closing += OnClosing;
        }

        public void Minimize()
        {
            WindowState = WindowState.Minimized;
        }

        private void OnClosed(object sender, EventArgs e)
        {
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
        }
    }
}
