namespace Taltatia.RemoteAccess.App.Views
{
    /// <summary>
    /// Interaction logic for vwExeExternalConnection.xaml
    /// </summary>
    public partial class vwExeExternalConnection : ViewBase
    {
        /// <summary>
        /// Only loads vwExeExternalConnection.xaml; no code-behind logic is added.
        /// </summary>
        public vwExeExternalConnection()
        {
            InitializeComponent();
        }
    }
}
