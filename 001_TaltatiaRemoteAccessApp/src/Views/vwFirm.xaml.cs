using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Taltatia.RemoteAccess.App.Views;

public partial class vwFirm
{
    /// <summary>
    /// This flag is used to enable/disable handling of <see cref="FrameworkElement.SizeChanged"/> event
    /// for GridWithSplitter element.
    /// If row splitter was dragged we don't need to set Height for ConnectionsView and RowConnections anymore.
    /// </summary>
    private bool rowSplitterUsed;

    public vwFirm()
    {
        InitializeComponent();

        Application.Current.MainWindow.Closing += OnMainWindowClosing;
        DataContextChanged += OnDataContextChanged;
        GridWithSplitter.SizeChanged += OnGridWithSplitterSizeChanged;
        GridSplitter.DragDelta += OnGridSplitterDragDelta;
    }

    private void OnGridSplitterDragDelta(object sender, DragDeltaEventArgs e)
    {
        if (rowSplitterUsed) return;

        // Restoring the default MaxHeight (infinity) lets the user drag the connections row beyond
        // half the grid; done once, on the first drag only.
        ConnectionsView.MaxHeight = (double)FrameworkElement.MaxHeightProperty.DefaultMetadata.DefaultValue;
        RowConnections.MaxHeight = (double)RowDefinition.MaxHeightProperty.DefaultMetadata.DefaultValue;
        rowSplitterUsed = true;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Skipped while the view has not been laid out yet, since the half-height cap would come
        // out near zero.
        if (ActualHeight < 20) return;

        // A new data context resets the layout, so the automatic half-height cap applies again
        // until the splitter is dragged.
        rowSplitterUsed = false;
        double maxHeight = GridWithSplitter.ActualHeight - RowSplitter.ActualHeight;

        // The connections list may take at most half the space left after the splitter row; e.g. a
        // 600 grid with a 6 splitter caps it at 297, and the notice row gets the rest.
        ConnectionsView.MaxHeight = maxHeight / 2;
        RowConnections.MaxHeight = ConnectionsView.MaxHeight;
        RowConnections.Height = GridLength.Auto;
        RowNotice.Height = new GridLength(1, GridUnitType.Star);
    }

    private void OnGridWithSplitterSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Once the user has dragged the splitter, resizing keeps their chosen heights.
        if (rowSplitterUsed) return;

        double maxHeight = e.NewSize.Height - RowSplitter.ActualHeight;

        ConnectionsView.MaxHeight = maxHeight / 2;
        RowConnections.MaxHeight = ConnectionsView.MaxHeight;
        RowConnections.Height = GridLength.Auto;
        RowNotice.Height = new GridLength(1, GridUnitType.Star);
    }

    /// <summary>
    /// <see cref="noticeWebView"/> should be disposed.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Args.</param>
    private void OnMainWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // The window's closing is the only point at which this view disposes the notice grid; a
        // closing that is cancelled (MainWindow asks first) keeps it for the next firm shown.
        if (e.Cancel) return;
        noticeWebView.Dispose();
    }
}
