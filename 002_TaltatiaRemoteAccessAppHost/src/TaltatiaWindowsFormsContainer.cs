/*
 * Puts a Windows Forms host inside a WPF content control, passing Child through to it and tearing
 * it down on Close.
 */
using System.Windows.Controls;
using WinformsClrControl = System.Windows.Forms.Control;

namespace Taltatia.RemoteAccess.App.Host
{
    public class TaltatiaWindowsFormsContainer : ContentControl
    {
        private readonly TaltatiaWindowsFormsHost host;
        public WinformsClrControl Child
        {
            get
            {
                return host.Child;
            }

            set
            {
                host.Child = value;
            }
        }

        public TaltatiaWindowsFormsContainer()
        {
            // The host is made once and set as content, so Child works at once.
            Content = host = new TaltatiaWindowsFormsHost();
        }

        public void Close()
        {
            host.Close();
            host.Dispose();
            // Content is cleared last so the disposed host leaves the WPF tree.
            Content = null;
        }
    }
}
