/*
 * Moves the control's content into a separate owned, taskbar-less OverlayWindow and shows that
 * native window inside the control through an HwndHostExtended. On the first Loaded event the
 * content is moved, the window is shown, and Content is replaced by the host. After that,
 * visibility changes swap the host in or out. The first visibility change or Refresh also
 * activates the overlay window once.
 */
using Taltatia.RemoteAccess.App.Utils;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Taltatia.RemoteAccess.App.Controls;
internal class OverlayControl : ContentControl, IDisposable
{
    private HwndHostExtended? host;

    public Window OwnerWindow
    {
        get => (Window)GetValue(OwnerWindowProperty);
        set => SetValue(OwnerWindowProperty, value);
    }
    public static readonly DependencyProperty OwnerWindowProperty =
        DependencyProperty.Register(nameof(OwnerWindow), typeof(Window), typeof(OverlayControl));
    public OverlayWindow? OverlayWindow { get; private set; }
    /// <summary>
    /// Stays true until the overlay window has been activated by Refresh or by a visibility change.
    /// </summary>
    private bool first = true;

    public OverlayControl()
    {
        this.Loaded += OnLoaded;
        this.IsVisibleChanged += OnIsVisibleChanged;
    }
    public void Refresh()
    {
        if (OverlayWindow is null)
            return;

        if (first)
        {
            this.OverlayWindow.Activate();
            first = false;
        }

        // Clearing Content first forces the host to be attached again, even when the new value
        // equals the old one.
        this.Content = null;
        this.Content = this.IsVisible ? host : null;
    }


    private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (OverlayWindow is null)
            return;

        if (first)
        {
            this.OverlayWindow!.Activate();
            first = false;
        }
        this.Content = this.IsVisible ? host : null;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // A second Loaded (after an unload, e.g. a tab switch) keeps the overlay window it has.
        if (OverlayWindow is not null)
            return;

        // Keeps the content declared for the control so it can move into the overlay window.
        var content = this.Content;
        OverlayWindow = new OverlayWindow()
        {
            Visibility = Visibility.Hidden,
            ShowInTaskbar = false,
            Owner = OwnerWindow ?? Application.Current.MainWindow
        }; 
        
        OverlayWindow.Content = content;
        OverlayWindow.Show();
        // The handle exists now because Show has created the native window.
        var owHandle = new WindowInteropHelper(OverlayWindow).Handle;

        host = new HwndHostExtended(owHandle);

        this.Content = host;
    }

    public void Dispose()
    {
        // Closes the overlay window before disposing the host that wraps its handle.
        this.OverlayWindow?.Close();
        this.host?.Dispose();
    }
}
