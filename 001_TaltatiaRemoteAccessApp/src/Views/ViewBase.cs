/*
 * Base for views whose DataContext must be a view model: each new non-null DataContext is awaited
 * through OnAppearingAsync before OnDataLoaded lets a subclass react.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Views
{
    public class ViewBase : UserControl
    {
        public ViewBase()
        {
            DataContextChanged += this.OnDataContextChanged;
        }

        private async void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clearing the DataContext is allowed and does nothing.
            if (e.NewValue == null)
            {
                return;
            }

            if (!(e.NewValue is IViewModel vm))
            {
                throw new ArgumentException($"Internal error: DataContext {e.NewValue} must be a viewmodel. view: {this}");
            }

            await vm.OnAppearingAsync();
            OnDataLoaded();
        }

        protected virtual void OnDataLoaded()
        {
        }
    }
}
