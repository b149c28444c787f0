/*
 * Code-behind for the home view, which only initializes its XAML components.
 */
using System.Windows;
using System.Windows.Controls;

namespace Taltatia.RemoteAccess.App.Views
{
    public partial class vwHome : ViewBase
    {
        public vwHome()
        {
            InitializeComponent();
        }
    }
}
