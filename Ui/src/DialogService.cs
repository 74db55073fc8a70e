/*
 * Resolves a view model from the dependency injection container, opens a modal window for it owned
 * by the application's main window, and remembers that window so CloseDialog can close it later.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using App.Ui;

public sealed class DialogService : IDialogService, IViewService
{
    private readonly IServiceProvider serviceProvider;
    private System.Windows.Window currentDialog;
    public DialogService(IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;
    }
    public bool? OpenDialog<TViewModel>(string title) where TViewModel : class
    {
        // GetService returns null for an unregistered type, which becomes an exception naming the
        // requested type.
        var viewModel = serviceProvider.GetService<TViewModel>();
        if (viewModel == null)
        {
            throw new InvalidOperationException(
                StringResources.GetString(-1988395632) + 
                typeof(TViewModel).FullName);
        }
        // An ActivationViewModel opens the activation window; any other view model opens the About
        // window, which makes its own AboutViewModel.
        System.Windows.Window window = viewModel is ActivationViewModel activationViewModel
            ? new ActivationWindow(activationViewModel)
            : new MainWindow3();
        window.Owner = System.Windows.Application.Current.MainWindow;
        window.Title = title;
        // Only the latest window is kept, so opening another dialog replaces the reference to the
        // previous one.
        currentDialog = window;
        // ShowDialog blocks until the window closes and returns its DialogResult.
        return window.ShowDialog();
    }
    public void CloseDialog<TViewModel>(TViewModel viewModel) where TViewModel : class
    {
        if (currentDialog != null)
        {
            currentDialog.Close();
            // Clearing the field makes a repeated call do nothing.
            currentDialog = null;
        }
    }
}
