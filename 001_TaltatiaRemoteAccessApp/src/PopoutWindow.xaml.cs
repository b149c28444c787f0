/*
 * Secondary window whose close handling is driven by its view model. Closing is cancelled and sent
 * to the view model's CancelCommand unless IsClosing is already set, in which case the overlay
 * control is disposed and the close goes ahead. Without an IPopoutWindow DataContext the close is
 * not intercepted. Drag bar events go to WindowExtensions sharing restoreIfMove. A ThemeUpdated
 * subscription refreshes the drag bar's background until the window closes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.ViewModels;
using Taltatia.RemoteAccess.App.Utils;
using ModalOverlayControl = Taltatia.RemoteAccess.App.Controls.OverlayControl;

namespace Taltatia.RemoteAccess.App
{
    public partial class PopoutWindow : Window
    {
        private static readonly Thickness windowFullscreenMargin = new Thickness(5, 8, 5, 5);
        private bool restoreIfMove;

        public PopoutWindow()
        {
            this.InitializeComponent();
            WindowExtensions.FixLayout(this);

            this.Closing += this.OnClosing;

            ThemeService.ThemeUpdated += this.OnThemeUpdated;
            // The static event would keep a closed window alive.
            this.Closed += (sender, e) => ThemeService.ThemeUpdated -= this.OnThemeUpdated;
        }

        private void OnThemeUpdated()
        {
            // UpdateTarget makes the drag bar read its Background binding again, so a theme change
            // shows at once.
            dragElement.GetBindingExpression(BackgroundProperty).UpdateTarget();
        }

        private void OnDragElementPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Focus goes to the window itself, where the main window focuses its content element
            // instead.
            if (Keyboard.FocusedElement != this)
            {
                // remove focus (and with that focus marks in HTML5-Client) when clicking the dragbar
                Keyboard.Focus(this);
            }
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // In this case the overlay control is not disposed either.
            if (!(DataContext is IPopoutWindow vm))
            {
                return;
            }

            if (vm.IsClosing)
            {
                this.ModalOverlayControl.Dispose();
                return;
            }

            e.Cancel = true;
            // The view model is passed as its own command parameter; the window closes on a later
            // Closing that finds IsClosing set.
            vm.CancelCommand.Execute(vm);
        }

        protected override void OnStateChanged(EventArgs e)
        {
            WindowExtensions.WindowStateChanged(this, wrapperElement, windowFullscreenMargin);
        }

        private void OnDragElementMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            WindowExtensions.DragElementLeftMouseButtonDown(this, e.ClickCount, ref restoreIfMove);
        }

        private void OnDragElementMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            WindowExtensions.DragElementLeftMouseButtonUp(this, ref restoreIfMove);
        }

        private void OnDragElementMouseMove(object sender, MouseEventArgs e)
        {
            WindowExtensions.DragElementMouseMove(this, e.GetPosition(this), ref restoreIfMove);
        }

        private void OnDragElementMouseLeave(object sender, MouseEventArgs e)
        {
            WindowExtensions.DragElementMouseLeave(this, e.GetPosition(this), ref restoreIfMove);
        }
    }
}
