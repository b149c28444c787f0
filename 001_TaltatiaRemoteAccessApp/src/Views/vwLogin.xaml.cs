/*
 * Login view code-behind that sets the text of the integrated password box. When a password box's
 * text or enabled state changes, the shared eye icon is shown only if that box holds text, and the
 * box's SecurePassword is passed again through SetSecureString. Holding the left button on the eye
 * shows the password as plain text and hides the box, and releasing it clears the text and
 * restores the box. Enter on a checkbox toggles it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Taltatia.RemoteAccess.App.Utils;
using Taltatia.RemoteAccess.App.Utils.Properties;

namespace Taltatia.RemoteAccess.App.Views;

public partial class vwLogin
{
    public vwLogin()
    {
        InitializeComponent();
        PasswordIntegrated.Password = "integrated";
    }

    private void OnPasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
    {
        if (sender is not PasswordBox passwordBox)
            throw new ArgumentException("Internal error: SecureStringProperty should be only set on PasswordBox control.");

        // Both password handlers set the same eye element, so the last box to change decides
        // whether it is visible.
        eye.Visibility = passwordBox.SecurePassword.Length > 0 ? Visibility.Visible : Visibility.Collapsed;

        //Need to set property again to pass value to VM in case this is a PasswordBox with autofilled value.
        passwordBox.SetSecureString(passwordBox.SecurePassword);
    }

    private void OnPasswordBoxIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (sender is not PasswordBox passwordBox)
            throw new ArgumentException("Internal error: SecureStringProperty should be only set on PasswordBox control.");

        eye.Visibility = passwordBox.SecurePassword.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
        // The value is passed again here because a change in enabled state can come with an
        // unchanged password.
        passwordBox.SetSecureString(passwordBox.SecurePassword);
    }

    protected override void OnDataLoaded()
    {
        // Focus goes to the login button once data loads.
        Keyboard.Focus(loginBtn);
    }

    private void OnCheckBoxPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (sender is not CheckBox checkBox)
        {
            return;
        }

        // A held key repeats, but only the first press counts. Negating a null IsChecked gives
        // null, so an indeterminate box stays indeterminate.
        if (e.Key == Key.Enter && !e.IsRepeat)
        {
            checkBox.IsChecked = !checkBox.IsChecked;
        }
    }

    private void OnEyeGotMouseCapture(object sender, MouseEventArgs e)
    {
        if (e.LeftButton != MouseButtonState.Pressed)
            return;

        // The password is copied as plain text while the eye holds mouse capture.
        passwordTextBox.Text = passwordBox.SecurePassword?.ConvertToString();
        passwordBox.Visibility = Visibility.Collapsed;
    }

    private void OnEyeLostMouseCapture(object sender, MouseEventArgs e)
    {
        // The plain-text copy is cleared as soon as capture ends.
        passwordTextBox.Text = "";
        passwordBox.Visibility = Visibility.Visible;

        Keyboard.Focus(passwordBox);
    }
}
