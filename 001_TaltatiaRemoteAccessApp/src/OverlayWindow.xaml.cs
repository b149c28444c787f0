/*
 * Window whose content comes entirely from its XAML, which the constructor loads.
 */
namespace Taltatia.RemoteAccess.App {
    using System.Windows;

    public partial class OverlayWindow : Window {
        public OverlayWindow() {
            InitializeComponent();
        }
    }
}
