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
            // HwndHost takes no empty handle: an empty child window of the host's own stands in
            // when no handle is provided.
            return new HandleRef(this, Interop.CreateWindowEx(0, "static", "", WS_CHILD, 0, 0, 0, 0, hwndParent.Handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));
        }

        Interop.SetParent(ChildHandle, hwndParent.Handle);
        // Replaces the whole style with WS_CHILD so the foreign window acts as a child of the
        // host.
        Interop.SetWindowLong(ChildHandle, GWL_STYLE, WS_CHILD);
        return new HandleRef(this, ChildHandle);
    }

    protected override void DestroyWindowCore(HandleRef hwnd)
    {
        // Only the empty window made in BuildWindowCore is the host's to destroy.
        if (ChildHandle == IntPtr.Zero)
            Interop.DestroyWindow(hwnd.Handle);
    }
}
