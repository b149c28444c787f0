/*
 * Attaches a SecureString to a PasswordBox. On the first assignment only, the change callback
 * copies the converted text into the box's Password.
 */
using System.Security;
using System.Windows;
using System.Windows.Controls;

namespace Taltatia.RemoteAccess.App.Utils.Properties
{
    public static class PasswordBoxExtension
    {
        public static SecureString GetSecureString(DependencyObject obj) => (SecureString)obj.GetValue(SecureStringProperty);
        public static void SetSecureString(this DependencyObject obj, SecureString value) => obj.SetValue(SecureStringProperty, value);

        public static readonly DependencyProperty SecureStringProperty =
            DependencyProperty.RegisterAttached("SecureString", typeof(SecureString), typeof(PasswordBoxExtension), new PropertyMetadata(null, OnSecureStringChanged));

        private static void OnSecureStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The copy happens only when there was no previous value and the target is a
            // PasswordBox. Later changes, and other element types, leave Password untouched.
            if (e.OldValue == null && e.NewValue is SecureString value && d is PasswordBox passwordBox)
            {
                passwordBox.Password = value.ConvertToString();
            }
        }
    }
}
