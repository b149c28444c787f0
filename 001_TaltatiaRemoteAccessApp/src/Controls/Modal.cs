/*
 * A content control with a bindable open flag, whose disposal passes on to its content only when
 * that content is an OverlayControl.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Taltatia.RemoteAccess.App.Controls;

internal class Modal : ContentControl, IDisposable
{
    /// <summary>
    /// Starts closed; no change callback is registered, so the property only stores the state.
    /// </summary>
    public static readonly DependencyProperty IsOpenProperty =
        DependencyProperty.Register(
            nameof(IsOpen),
            typeof(bool),
            typeof(Modal),
            new PropertyMetadata(false));

    public bool IsOpen
    {
        get => (bool)GetValue(IsOpenProperty);
        set => SetValue(IsOpenProperty, value);
    }

    public void Dispose()
    {
        if (Content is OverlayControl overlayControl)
        {
            overlayControl.Dispose();
        }
    }
}
