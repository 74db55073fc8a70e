/*
 * Main window whose bindings resolve against the injected NetworkMonitorViewModel.
 */
using System.Windows;

namespace App.Ui;

public sealed partial class MainWindow : Window
{
    public MainWindow(NetworkMonitorViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
