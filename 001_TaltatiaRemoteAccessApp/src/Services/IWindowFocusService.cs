/*
 * Disposable source of a GotFocus event that carries a uint value.
 */
using System;

namespace Taltatia.RemoteAccess.App.Services
{
    internal interface IWindowFocusService : IDisposable
    {
        event Action<uint> GotFocus;
    }
}
