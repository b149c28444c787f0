using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace Taltatia.RemoteAccess.App.Utils;
public class HwndHostExtended : HwndHost
{
    private const int GWL_STYLE = -16;
    private const int WS_CHILD = 0x40000000;

    public IntPtr ChildHandle { get; init; } = IntPtr.Zero;

    public HwndHostExtended(IntPtr handle)
    {
        ChildHandle = handle;
    }

    protected override HandleRef BuildWindowCore(HandleRef hwndParent)
    {
        if (ChildHandle == IntPtr.Zero)
        {
            // An empty HandleRef means no native window is embedded.
            return new(); // no handle is provided
        }

        Interop.SetParent(ChildHandle, hwndParent.Handle);
        // Replaces the whole style with WS_CHILD so the foreign window acts as a child of the
        // host.
        Interop.SetWindowLong(ChildHandle, GWL_STYLE, WS_CHILD);
        return new HandleRef(this, ChildHandle);
    }

    protected override void DestroyWindowCore(HandleRef hwnd)
    { }
}
