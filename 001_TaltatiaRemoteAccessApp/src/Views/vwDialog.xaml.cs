/*
 * Dialog view that keeps its border background in step with theme changes and takes keyboard focus
 * when loaded.
 */
using Taltatia.RemoteAccess.App.Services;
using System.Windows;
using System.Windows.Input;

namespace Taltatia.RemoteAccess.App.Views
{
    public partial class vwDialog : ViewBase
    {
        public vwDialog()
        {
            this.InitializeComponent();
            ThemeService.ThemeUpdated += this.OnThemeUpdated;
            // The static event would keep a closed dialog alive; OnLoaded subscribes again.
            this.Unloaded += (sender, e) => ThemeService.ThemeUpdated -= this.OnThemeUpdated;
        }

        private void OnThemeUpdated()
        {
            border.GetBindingExpression(BackgroundProperty).UpdateTarget();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Removing first leaves exactly one subscription, whether or not Unloaded already
            // removed the constructor's one, so a reloaded dialog does not handle each theme
            // change twice.
            ThemeService.ThemeUpdated -= this.OnThemeUpdated;
            ThemeService.ThemeUpdated += this.OnThemeUpdated;
            this.Focus();

            Keyboard.Focus(this);
        }
    }
}
