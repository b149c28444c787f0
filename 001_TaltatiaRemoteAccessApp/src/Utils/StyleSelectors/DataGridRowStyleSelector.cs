/*
 * Chooses a DataGrid row style. Rows bound to a vmFirmConnection whose DefaultType is not NO get
 * ConnectionDefaultStyle, and every other row gets BaseStyle.
 */
using Taltatia.RemoteAccess.App.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Taltatia.RemoteAccess.App.Utils.StyleSelectors
{
    internal class DataGridRowStyleSelector : StyleSelector
    {
        public Style BaseStyle { get; set; }
        public Style ConnectionDefaultStyle { get; set; }

        public override Style SelectStyle(object? item, DependencyObject container)
        {
            // BaseStyle is required on every call, even for rows that end up with the other style.
            if (BaseStyle == null)
            {
                throw new ArgumentException("DataGridRowStyleSelector has to be defined with BaseStyle");
            }

            if (item is not vmFirmConnection firmConnection)
            {
                return BaseStyle;
            }

            // ConnectionDefaultStyle is checked only once a vmFirmConnection row is met, so grids
            // without such rows work without it.
            if (ConnectionDefaultStyle == null)
            {
                throw new ArgumentException("DataGridRowStyleSelector has to be defined with ConnectionDefaultStyle");
            }

            // Only ConnectionDefault.NO falls back to BaseStyle; any other DefaultType value gets
            // ConnectionDefaultStyle.
            return firmConnection.DefaultType == ConnectionDefault.NO ? BaseStyle : ConnectionDefaultStyle;
        }
    }
}
