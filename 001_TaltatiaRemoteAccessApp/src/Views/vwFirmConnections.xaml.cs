/*
 * Keeps the connections grid sorted with favourites first, then by DefaultType, both descending.
 * The sort is reapplied when the grid's ItemsSource changes, when its DataContext changes and when
 * a favourite is clicked. ItemsSource changes are watched through a property descriptor that is
 * attached on Loaded and detached on Unloaded.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Taltatia.RemoteAccess.App.Views;

public partial class vwFirmConnections
{
    public vwFirmConnections()
    {
        InitializeComponent();
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // DataGrid raises no event for ItemsSource changes, so the descriptor's value-changed hook
        // is used instead, and FromProperty may return null.
        var dpDesc = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid));
        dpDesc?.AddValueChanged(DataGridConnections, OnDataGridConnectionsItemsSourceChanged);
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        // The descriptor holds the view until its handler is removed; the next Loaded adds it again.
        var dpDesc = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid));
        dpDesc?.RemoveValueChanged(DataGridConnections, OnDataGridConnectionsItemsSourceChanged);
    }

    private void OnDataGridConnectionsItemsSourceChanged(object sender, EventArgs e)
    {
        SortByFavourites();
    }

    protected void OnDataGridConnectionsDataContextChanged(
        object sender,
        DependencyPropertyChangedEventArgs e)
    {
        SortByFavourites();
    }

    private void OnFavouriteClicked(object sender, RoutedEventArgs e)
    {
        SortByFavourites();
    }

    private void SortByFavourites()
    {
        // Clearing first stops repeated calls from stacking duplicate keys. The two key names are
        // read from each item's properties, and descending order on a boolean IsFavourite puts
        // true before false.
        CollectionViewSource.GetDefaultView(DataGridConnections.Items).SortDescriptions.Clear();
        CollectionViewSource.GetDefaultView(DataGridConnections.Items).SortDescriptions.Add(
            new SortDescription("IsFavourite", ListSortDirection.Descending));
        CollectionViewSource.GetDefaultView(DataGridConnections.Items).SortDescriptions.Add(
            new SortDescription("DefaultType", ListSortDirection.Descending));
    }
}
