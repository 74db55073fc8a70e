using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

public static class Hotfix {
    public const string SiteUrl = "https://www.vendor-site.example";

    public static void SafeCopy(string src, string dst, bool overwrite) {
        // Only IO and access errors are swallowed, so the caller cannot tell whether the copy
        // happened.
        try { File.Copy(src, dst, overwrite); }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
    }

    public static string LogPath() {
        try {
            return Path.Combine(Path.GetTempPath(), "OBSMulWin", "logs", "obsmgrlog.log");
        } catch { return "logs\\obsmgrlog.log"; }
    }

    public static void OpenUrl(string url) {
        // UseShellExecute must be true for a URL to open in the default handler on .NET 8.
        try { Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true }); }
        catch { }
    }

    public static void AttachAbout(FrameworkElement root) {
        if (root == null) return;
        // Loaded fires only once the visual tree exists, and it can fire again on reload, so the
        // handler reruns. Each call adds another handler.
        root.Loaded += OnAboutLoaded;
    }

    private static void OnAboutLoaded(object sender, RoutedEventArgs e) {
        try {
            FrameworkElement root = sender as FrameworkElement;
            if (root == null) return;
            DependencyObject icon = FindIcon(root, "Copyright");
            if (icon != null) {
                DependencyObject p = icon;
                // This walks up to the nearest StackPanel ancestor and collapses that whole row.
                // If there is no StackPanel, the loop ends at null and nothing is hidden.
                while (p != null) {
                    p = VisualTreeHelper.GetParent(p);
                    StackPanel panel = p as StackPanel;
                    if (panel != null) { panel.Visibility = Visibility.Collapsed; break; }
                }
            }
            Hyperlink link = FindHyperlink(root);
            if (link != null) {
                // If the Uri is rejected, the link text is still replaced.
                try { link.NavigateUri = new Uri(SiteUrl); } catch { }
                link.Inlines.Clear();
                link.Inlines.Add(new Run(SiteUrl));
            }
        } catch { }
    }

    private static DependencyObject FindIcon(DependencyObject node, string kind) {
        if (node == null) return null;
        int n = VisualTreeHelper.GetChildrenCount(node);
        for (int i = 0; i < n; i++) {
            DependencyObject child = VisualTreeHelper.GetChild(node, i);
            // The icon is matched by type name and by the Kind enum's ToString text.
            if (child != null && child.GetType().Name == "PackIcon") {
                PropertyInfo pi = child.GetType().GetProperty("Kind");
                if (pi != null) {
                    object v = pi.GetValue(child);
                    if (v != null && v.ToString() == kind) return child;
                }
            }
            DependencyObject r = FindIcon(child, kind);
            if (r != null) return r;
        }
        return null;
    }

    private static Hyperlink FindHyperlink(DependencyObject node) {
        if (node == null) return null;
        int n = VisualTreeHelper.GetChildrenCount(node);
        for (int i = 0; i < n; i++) {
            DependencyObject child = VisualTreeHelper.GetChild(node, i);
            TextBlock tb = child as TextBlock;
            if (tb != null) {
                // Only a TextBlock's top-level inlines are checked, so a Hyperlink nested in a
                // Span is not found. The first match in depth-first order wins.
                foreach (Inline inline in tb.Inlines) {
                    Hyperlink link = inline as Hyperlink;
                    if (link != null) return link;
                }
            }
            Hyperlink r = FindHyperlink(child);
            if (r != null) return r;
        }
        return null;
    }
}
