using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Attached property that shows grey hint text in an empty TextBox and clears it on focus; grey
/// foreground is the only marker that the hint is showing.
/// </summary>
public static class TextBoxPlaceholder
{
    public static readonly DependencyProperty PlaceholderProperty =
        DependencyProperty.RegisterAttached("Placeholder", typeof(string), typeof(TextBoxPlaceholder), new PropertyMetadata(string.Empty, OnPlaceholderChanged));

    public static string GetPlaceholder(DependencyObject element) => (string)element.GetValue(PlaceholderProperty);

    public static void SetPlaceholder(DependencyObject element, string value) => element.SetValue(PlaceholderProperty, value);

    static void OnPlaceholderChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        if (dependencyObject is TextBox textBox)
        {
            // Assigning the placeholder again adds the handlers again, since nothing unsubscribes
            // here.
            textBox.Loaded += OnLoaded;
            textBox.GotFocus += OnGotFocus;
            textBox.LostFocus += OnLostFocus;
            textBox.TextChanged += OnTextChanged;
        }
    }

    static void OnLoaded(object? sender, RoutedEventArgs e)
    {
        if (sender is TextBox textBox && string.IsNullOrEmpty(textBox.Text))
        {
            ShowPlaceholder(textBox);
        }
    }

    static void OnGotFocus(object? sender, RoutedEventArgs e)
    {
        if (sender is TextBox textBox)
        {
            // Compares by reference against the shared Gray brush, so a TextBox given any other
            // grey brush is never treated as showing the hint.
            if (textBox.Foreground == System.Windows.Media.Brushes.Gray)
            {
                // Clearing before restoring Black means typed text always starts empty rather than
                // appending to the hint.
                textBox.Text = string.Empty;
                textBox.Foreground = System.Windows.Media.Brushes.Black;
            }
        }
    }

    static void OnLostFocus(object? sender, RoutedEventArgs e)
    {
        if (sender is TextBox textBox && string.IsNullOrEmpty(textBox.Text))
        {
            ShowPlaceholder(textBox);
        }
    }

    static void OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        // Text set by binding or code while the hint shows is a real value: it turns black, so it
        // is neither shown as the hint nor cleared on focus.
        if (sender is TextBox textBox && textBox.Foreground == System.Windows.Media.Brushes.Gray && textBox.Text != GetPlaceholder(textBox))
        {
            textBox.Foreground = System.Windows.Media.Brushes.Black;
        }
    }

    static void ShowPlaceholder(TextBox textBox)
    {
        var placeholder = GetPlaceholder(textBox);
        // Handlers are detached while the hint text and colour are set, then reattached.
        textBox.GotFocus -= OnGotFocus;
        textBox.LostFocus -= OnLostFocus;
        // Foreground is set before Text so the hint is already grey when it appears.
        textBox.Foreground = System.Windows.Media.Brushes.Gray;
        textBox.Text = placeholder;
        textBox.GotFocus += OnGotFocus;
        textBox.LostFocus += OnLostFocus;
    }
}
