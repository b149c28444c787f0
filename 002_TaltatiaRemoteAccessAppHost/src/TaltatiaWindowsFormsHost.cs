/*
 * Adds a Close that disposes the host's internal container, then its child control, then the host
 * itself.
 */
using System;
using System.Reflection;
using System.Windows.Forms.Integration;

namespace Taltatia.RemoteAccess.App.Host
{
    public class TaltatiaWindowsFormsHost : WindowsFormsHost
    {
        public void Close()
        {
            DataContext = null;
            // The internal container is reached by reflection; if it is missing or not disposable,
            // that step is skipped.
            var hostContainerProperty = typeof(WindowsFormsHost).GetProperty("HostContainerInternal", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty);
            if (hostContainerProperty?.GetValue(this, null) is IDisposable hostContainer)
            {
                hostContainer.Dispose();
            }

            // This check lets Close run when no child is set or it is already disposed.
            if (Child != null && !Child.IsDisposed)
            {
                Child.Dispose();
            }

            Dispose();
        }
    }
}
