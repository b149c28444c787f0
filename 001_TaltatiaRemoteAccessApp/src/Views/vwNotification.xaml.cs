/*
 * Reapplies the notification's theme colours. On each ThemeService.ThemeUpdated, four bindings are
 * made to read their sources again: border background, border brush, text foreground and button
 * foreground.
 */
using System.Windows.Controls;
using System.Windows.Data;
using Taltatia.RemoteAccess.App.Services;

namespace Taltatia.RemoteAccess.App.Views;

public partial class vwNotification
{
    public vwNotification()
    {
        InitializeComponent();
        ThemeService.ThemeUpdated += OnThemeUpdated;
    }

    private void OnThemeUpdated()
    {
        // We should update all dynamic resources manually after theme changing.
        BindingOperations.GetBindingExpression(border, Border.BackgroundProperty).UpdateTarget();
        // GetBindingExpression returns null for an unbound property, so all four properties must
        // stay bound in XAML.
        BindingOperations.GetBindingExpression(border, Border.BorderBrushProperty).UpdateTarget();
        BindingOperations.GetBindingExpression(textBlock, TextBlock.ForegroundProperty).UpdateTarget();
        BindingOperations.GetBindingExpression(button, Control.ForegroundProperty).UpdateTarget();
    }
}
