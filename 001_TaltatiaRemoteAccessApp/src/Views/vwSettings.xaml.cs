using System.Windows;
using System.Windows.Controls;

namespace Taltatia.RemoteAccess.App.Views
{
    /// <summary>
    /// Interaction logic for vwSettings.xaml
    /// </summary>
    public partial class vwSettings : ViewBase
    {
        public vwSettings()
        {
            // InitializeComponent loads the XAML, so it must run before any element is used.
            InitializeComponent();
        }
    }
}
