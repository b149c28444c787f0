using System.Windows;
using System.Windows.Controls;

namespace Taltatia.RemoteAccess.App.Views
{
    /// <summary>
    /// Interaction logic for vwMessage.xaml
    /// </summary>
    public partial class vwMessage : ViewBase
    {
        public vwMessage()
        {
            // InitializeComponent loads the XAML, so it must run before any element is used.
            InitializeComponent();
        }
    }
}
