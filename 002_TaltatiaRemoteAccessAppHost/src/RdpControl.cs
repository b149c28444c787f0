/*
 * Hosts the remote desktop ActiveX client and, on window message 0x21, focuses it unless focus is
 * already inside, then handles messages normally.
 */
using AxMSTSCLib;

namespace Taltatia.RemoteAccess.App.Host
{
    public class RdpControl : AxMsRdpClient9NotSafeForScripting
    {
        public RdpControl()
        {
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == 0x21)
            {
                // This leaves focus alone when it already sits in a child window.
                if (!ContainsFocus)
                {
                    Focus();
                }
            }

            base.WndProc(ref m);
        }
    }
}
