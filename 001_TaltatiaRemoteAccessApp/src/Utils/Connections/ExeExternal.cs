/*
 * Wraps one external program run as a connection and reports its life as the status sequence
 * Connecting, Connected, Disconnecting, Disconnected through ConnectionStatusChanged. Connect
 * starts the process only from Disconnected, and Disconnect kills it only from Connected. The
 * process exiting by itself drives the same closing sequence through OnExited. Subclasses may
 * change the start window style and extend Connect and Dispose.
 */
using Taltatia.RemoteAccess.App.Utils;
using System.Diagnostics;

namespace Taltatia.RemoteAccess.App.Utils.Connections
{
    internal class ExeExternal
    {
        private ConnectionStatus connectionStatus;

        protected readonly Process process;
        /// <summary>
        /// Read by the base constructor, so an override runs before the derived constructor body
        /// and must not depend on anything set there.
        /// </summary>
        protected virtual ProcessWindowStyle StartWindowStyle => ProcessWindowStyle.Normal;

        public event Action<ConnectionStatus> ConnectionStatusChanged;

        public ConnectionStatus ConnectionStatus
        {
            get { return connectionStatus; }
            // Repeated values are ignored, so listeners see only real transitions; handlers run
            // synchronously on the setter's thread, which for OnExited is whichever thread raises
            // Process.Exited.
            private set
            {
                if (connectionStatus == value)
                    return;

                connectionStatus = value;
                ConnectionStatusChanged?.Invoke(value);
            }
        }

        public ExeExternal(string exePath, string args)
        {
            // EnableRaisingEvents must be set for Process.Exited, and so OnExited, to fire at all.
            this.process = new Process()
            {
                EnableRaisingEvents = true
            };
            // Standard input and error are redirected for the started process; Connect reads the
            // error output so that it never fills.
            this.process.StartInfo = new ProcessStartInfo(exePath)
            {
                Arguments = args,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                WindowStyle = StartWindowStyle
            };

            this.process.Exited += OnExited;
        }

        public void Focus()
        {
            if (this.process.MainWindowHandle != IntPtr.Zero)
            {
                Interop.SetForegroundWindow(this.process.MainWindowHandle);
            }
        }

        public virtual void Connect()
        {
            if (ConnectionStatus != ConnectionStatus.Disconnected)
                return;

            ConnectionStatus = ConnectionStatus.Connecting;
            this.process.Start();
            this.process.BeginErrorReadLine();
            // Blocks until the program's message loop is idle, so Connected is reported only once
            // the program can accept input.
            this.process.WaitForInputIdle();
            ConnectionStatus = ConnectionStatus.Connected;
        }

        private void OnExited(object sender, EventArgs e)
        {
            // Raised by the process exiting on its own; the status passes through Disconnecting so
            // listeners see the same sequence as with Disconnect. The exit of a process that
            // Disconnect killed has been reported already.
            if (ConnectionStatus is ConnectionStatus.Disconnecting or ConnectionStatus.Disconnected)
                return;
            ConnectionStatus = ConnectionStatus.Disconnecting;
            Dispose();
            ConnectionStatus = ConnectionStatus.Disconnected;
        }

        public void Disconnect()
        {
            if (ConnectionStatus != ConnectionStatus.Connected)
                return;

            // Setting Disconnecting before the kill is what lets the OnExited call it triggers
            // return early instead of repeating the sequence.
            ConnectionStatus = ConnectionStatus.Disconnecting;
            Dispose();
            ConnectionStatus = ConnectionStatus.Disconnected;
        }

        public virtual void Dispose()
        {
            this.process.Kill();
        }
    }
}
