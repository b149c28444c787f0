/*
 * Sizes a filter column and the overlay control from the main window's width and keeps the column
 * width in options. When the overlay's attached Options value changes, the options are cached, the
 * column is bounded between the splitter width and the window width less FILTER_MARGIN, and the
 * stored width is clamped to that maximum. Main window width changes only move the maximum and the
 * overlay width. Releasing the splitter writes the column's actual width back through
 * options.Update.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Taltatia.RemoteAccess.App.Options;
using Taltatia.RemoteAccess.App.Utils.Options;
using Taltatia.RemoteAccess.App.Utils.Properties;
using ModalOverlayControl = Taltatia.RemoteAccess.App.Controls.OverlayControl;

namespace Taltatia.RemoteAccess.App.Views
{
    public partial class vwFilter : ViewBase
    {
        private const double FILTER_BTN_WIDTH = 30;
        private const double GRID_SPLITTER_WIDTH = 5;
        private const double WINDOW_MARGIN = 3;
        private const double OVERLAYCONTROL_MARGIN = 33;
        private const double FILTER_MARGIN = 68;
        /// <summary>
        /// Fetched lazily, from the overlay control when its options change or from this view on
        /// splitter release; null until one of them yields options.
        /// </summary>
        private IWritableOptions<KraOptions> options;

        public vwFilter()
        {
            InitializeComponent();

            DependencyPropertyDescriptor.FromProperty(OptionsExtension.OptionsProperty, typeof(ModalOverlayControl)).AddValueChanged(OverlayControl, this.OnOptionsChanged);
            Application.Current.MainWindow.SizeChanged += this.OnMainWindowSizeChanged;
        }

        private void OnOptionsChanged(object sender, EventArgs e)
        {
            if (options == null)
            {
                options = OptionsExtension.GetOptions(OverlayControl);
            }

            if (options == null)
            {
                return;
            }

            double mainContentWidth = Application.Current.MainWindow.ActualWidth;

            FilterColumn.MinWidth = GRID_SPLITTER_WIDTH;
            // Example: a 1000-wide main window gives a column maximum of 932 and an overlay width
            // of 967.
            FilterColumn.MaxWidth = mainContentWidth - FILTER_MARGIN;

            double filterWidth = options.Value.FilterWidth;
            if (filterWidth > FilterColumn.MaxWidth)
            {
                filterWidth = FilterColumn.MaxWidth;
            }

            OverlayControl.Width = mainContentWidth - OVERLAYCONTROL_MARGIN;
            FilterColumn.Width = new GridLength(filterWidth);
        }

        private void OnMainWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!e.WidthChanged)
            {
                return;
            }

            FilterColumn.MaxWidth = e.NewSize.Width - FILTER_MARGIN;
            OverlayControl.Width = e.NewSize.Width - OVERLAYCONTROL_MARGIN;
        }

        private void GridSplitter_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (options == null)
            {
                options = GetValue(OptionsExtension.OptionsProperty) as IWritableOptions<KraOptions>;
            }

            // Stays unsaved while no options have been found.
            options?.Update(o => o.FilterWidth = FilterColumn.ActualWidth);
        }
    }
}
