/*
 * Flags enum of dialog buttons; its power-of-two values let buttons combine, so Cancel|Confirm
 * equals 3.
 */
using System;

namespace Taltatia.RemoteAccess.App
{
    [Flags]
    enum DialogControls
    {
        None = 0,
        Cancel = 1,
        Confirm = 2,
        OK = 4,
        Save = 8
    }
}
