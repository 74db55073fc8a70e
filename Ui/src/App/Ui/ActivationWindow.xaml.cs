/*
 * Keeps a PasswordBox and the view model's ActiveCode in step in both directions, because WPF does
 * not let PasswordBox.Password be data-bound. Typing pushes the text into the view model, and view
 * model changes rewrite the box. The _isSyncingPassword flag stops each direction from echoing
 * back into the other.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace App.Ui;

public sealed partial class ActivationWindow : Window
{
    private readonly ActivationViewModel _viewModel;
    private bool _isSyncingPassword;

    public ActivationWindow(ActivationViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        DataContext = viewModel;

        // 监听口令输入框变化
        passwordBox.PasswordChanged += OnPasswordChanged;

        // 初始化口令显示
        if (!string.IsNullOrEmpty(_viewModel.ActiveCode))
        {
            passwordBox.Password = _viewModel.ActiveCode;
        }

        // Subscribing after the initial fill means the PasswordChanged raised by that fill is not
        // echoed back into the box.
        _viewModel.PropertyChanged += OnViewModelPropertyChanged;
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only one property name, read from StringResources, triggers a refresh; every other
        // property change is ignored.
        if (e.PropertyName != StringResources.GetString(-1988398010))
            return;

        if (_isSyncingPassword)
            return;

        // A null ActiveCode clears the box instead of leaving stale text in it.
        passwordBox.Password = _viewModel.ActiveCode ?? string.Empty;
    }

    private void OnPasswordChanged(object sender, RoutedEventArgs e)
    {
        if (_viewModel is not null && !_isSyncingPassword)
        {
            // Raising the flag around the setter makes OnViewModelPropertyChanged skip writing the
            // same text back into the box while the user is typing.
            _isSyncingPassword = true;
            _viewModel.ActiveCode = passwordBox.Password;
            _isSyncingPassword = false;
        }
    }

    private void BtnActivate_OnClick(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void BtnPurchase_OnClick(object sender, RoutedEventArgs e)
    {
        MessageBox.Show(StringResources.GetString(-1988417662), StringResources.GetString(-1988408688), MessageBoxButton.OK, MessageBoxImage.Information);
    }
}
