/*
 * Exposes a Refresh event together with a RequestRefresh method for asking that a refresh happen.
 */
using System;

namespace Taltatia.RemoteAccess.App.Services
{
    internal interface IOverlayControlService
    {
        event Action Refresh;

        void RequestRefresh();
    }
}
