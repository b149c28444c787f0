using Taltatia.RemoteAccess.App.Utils;

namespace Taltatia.RemoteAccess.App.Services;

/// <summary>
/// Reports, through a WinEvent hook, the process id of each window that takes the keyboard focus,
/// so an embedded program's tab can be brought forward when the user clicks into it. The hook
/// calls back on the thread that created this service, which must run a message loop (the UI
/// thread).
/// </summary>
internal class WindowFocusService : IWindowFocusService
{
    // Kept in a field so the delegate handed to user32 is not collected while the hook lives.
    private readonly Interop.WinEventDelegate winEventDelegate;
    private readonly IntPtr hook;

    public event Action<uint>? GotFocus;

    public WindowFocusService()
    {
        winEventDelegate = OnWinEvent;
        hook = Interop.SetWinEventHook(Interop.EVENT_OBJECT_FOCUS, Interop.EVENT_OBJECT_FOCUS, IntPtr.Zero, winEventDelegate, 0, 0, Interop.WINEVENT_OUTOFCONTEXT);
    }

    private void OnWinEvent(IntPtr hWinEventHook, uint eventType, IntPtr hwnd, int idObject, int idChild, uint dwEventThread, uint dwmsEventTime)
    {
        Interop.GetWindowThreadProcessId(hwnd, out uint processId);
        GotFocus?.Invoke(processId);
    }

    public void Dispose()
    {
        Interop.UnhookWinEvent(hook);
    }
}
