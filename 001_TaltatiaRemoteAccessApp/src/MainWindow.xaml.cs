/*
 * Hosts the main window. It sizes itself from stored options and writes size and fullscreen state
 * back as they change. Drag bar mouse events go to WindowExtensions with a shared restoreIfMove
 * flag. A close only goes through after the host's ApplicationStopping callback has set isClosing;
 * until then Closing is cancelled and handed to the app close command with true. Overlay refresh
 * requests from IOverlayControlService reach the overlay control only while a modal or the
 * notifications list is visible.
 */
using System;
using System.ComponentModel;
using Taltatia.RemoteAccess.App.Commands.Factories;
using Taltatia.RemoteAccess.App.Options;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.ViewModels;
using Taltatia.RemoteAccess.App.Utils;
using Taltatia.RemoteAccess.App.Utils.Options;
using Microsoft.Extensions.Hosting;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ModalOverlayControl = Taltatia.RemoteAccess.App.Controls.OverlayControl;

namespace Taltatia.RemoteAccess.App
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Right and bottom are smaller than left and top; the popout window uses the same inset on
        /// every side except the left.
        /// </summary>
        private static readonly Thickness windowFullscreenMargin = new Thickness(8, 8, 5, 5);
        /// <summary>
        /// The constructor reads StartupSize and StartupFullscreen from Value once; the state and
        /// size overrides write them back into Value.
        /// </summary>
        private readonly IWritableOptions<KraOptions> options;
        private readonly AppCloseCommandFactory appCloseCommandFactory;
        /// <summary>
        /// Passed by ref to all four drag handlers so WindowExtensions can carry state from mouse
        /// down through move, up and leave.
        /// </summary>
        private bool restoreIfMove;
        /// <summary>
        /// Set only by the host's stopping callback; OnClosing lets the window close only once it
        /// is true.
        /// </summary>
        private bool isClosing;

        internal MainWindow(IOverlayControlService overlayControlService, IWritableOptions<KraOptions> options,
            AppCloseCommandFactory appCloseCommandFactory, IHostApplicationLifetime hostApplicationLifetime)
        {
            this.InitializeComponent();
            
            this.options = options;
            this.appCloseCommandFactory = appCloseCommandFactory;

            // Once the host starts stopping, the next Closing event is let through instead of
            // being cancelled again.
            hostApplicationLifetime.ApplicationStopping.Register(() => { this.isClosing = true; });

            this.Width = options.Value.StartupSize.Width;
            this.Height = options.Value.StartupSize.Height;
            if (options.Value.StartupFullscreen)
            {
                WindowState = WindowState.Maximized;
            }

            // Run once here so the wrapper margin matches the initial state, including a Maximized
            // state set just above; OnStateChanged repeats it on each later change.
            WindowExtensions.WindowStateChanged(this, wrapperElement, windowFullscreenMargin);

            this.Closing += this.OnClosing;

            overlayControlService.Refresh += this.Refresh;
        }

        private void OnDragElementPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.FocusedElement != MainContent)
            {
                // remove focus (and with that focus marks in HTML5-Client) when clicking the dragbar
                Keyboard.Focus(MainContent);
            }
        }

        private void Refresh()
        {
            if (ModalStoreBorder.Visibility != Visibility.Visible && NotificationsListView.Visibility != Visibility.Visible)
            {
                return;
            }

            this.ModalOverlayControl.Refresh();
        }

        private void OnClosing(object sender, CancelEventArgs e) // This is called by the X button and Alt-F4
        {
            if (isClosing)
            {
                this.ModalOverlayControl.Dispose();
                return;
            }

            // Every close before ApplicationStopping is cancelled, so the close command decides
            // what happens next.
            e.Cancel = true;
            
            // Call the close command with an argument of true indicating that this is deliberate
            this.appCloseCommandFactory.GetCommand().Execute(true);
        }

        protected override void OnStateChanged(EventArgs e)
        {
            // Minimized counts as not fullscreen, the same as Normal.
            this.options.Value.StartupFullscreen = WindowState == WindowState.Maximized;
            WindowExtensions.WindowStateChanged(this, wrapperElement, windowFullscreenMargin);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Only the Normal size is stored, so maximizing keeps the remembered restore size.
            if (WindowState == WindowState.Normal)
            {
                options.Value.StartupSize = new SerializableSize(ActualWidth, ActualHeight);
            }

            base.OnRenderSizeChanged(sizeInfo);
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
