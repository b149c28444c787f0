/*
 * Code-behind for the firm connection edit view. Whenever the password changes, it passes the
 * PasswordBox's SecurePassword to PasswordBoxExtension.SetSecureString.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Taltatia.RemoteAccess.App.Utils.Properties;

namespace Taltatia.RemoteAccess.App.Views
{
    /// <summary>
    /// Interaction logic for vwFirmConnectionEdit.xaml
    /// </summary>
    public partial class vwFirmConnectionEdit : ViewBase
    {
        public vwFirmConnectionEdit()
        {
            InitializeComponent();
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // Any sender other than a PasswordBox, including null, makes the handler throw instead
            // of being ignored.
            var control = sender as PasswordBox;
            if ( control == null )
            {
                throw new Exception("SecureString property should be only set on PasswodBox control");
            }
            PasswordBoxExtension.SetSecureString(control, control.SecurePassword);
        }
    }
}
