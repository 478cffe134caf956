using System;
using System.ComponentModel;
using MahApps.Metro.Controls;

namespace TordaLor.Squirrel.Updater
{
    internal sealed partial class UpdaterWindow : MetroWindow
    {
        public UpdaterWindow()
        {
            InitializeComponent();
            // Both handlers are empty, so closing proceeds without cancellation.
            Closed += OnClosed;
            Closing += OnClosing;
        }

        private void OnClosed(object sender, EventArgs e)
        {
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
        }
    }
}
