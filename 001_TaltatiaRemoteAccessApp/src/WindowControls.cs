/*
 * Flags enum of window buttons; its power-of-two values combine, so Close|Minimize equals 5.
 */
using System;

namespace Taltatia.RemoteAccess.App
{
    [Flags]
    enum WindowControls
    {
        None = 0,
        Close = 1,
        Maximize = 2,
        Minimize = 4,
        Popin = 8,
        Redraw = 16
    }
}
