/*
 * ViewBase-derived view with no code-behind logic; its content comes from its XAML, which the
 * constructor loads through InitializeComponent.
 */
namespace Taltatia.RemoteAccess.App.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using Taltatia.RemoteAccess.App.ViewModels;

    /// <summary>
    /// Interaction logic for vwConnectionItem.xaml
    /// </summary>
    public partial class vwConnectionItem : ViewBase
    {
        public vwConnectionItem()
        {
            InitializeComponent();
        }
    }
}
