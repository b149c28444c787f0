/*
 * Code-behind for the logged users view, which adds no logic beyond initializing its XAML
 * components in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Taltatia.RemoteAccess.App.Views
{
    /// <summary>
    /// Interaction logic for vwLoggedUsers.xaml
    /// </summary>
    public partial class vwLoggedUsers : ViewBase
    {
        public vwLoggedUsers()
        {
            InitializeComponent();
        }
    }
}
