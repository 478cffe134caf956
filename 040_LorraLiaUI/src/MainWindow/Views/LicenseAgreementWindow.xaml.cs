/*
 * Declares a WPF window for a license agreement and adds no behavior of its own.
 */
using System.Windows;

namespace LorraLia.UI.MainWindow.Views;

public class LicenseAgreementWindow : Window
{
}
