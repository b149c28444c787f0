using System;

namespace Taltatia.RemoteAccess.App.ViewModels
{
    /// <summary>
    /// Raised with the reloaded connection every time loading finishes, not only the first time.
    /// </summary>
    internal interface ICanBeReloaded
    {
        /// <summary>
        /// Event raised when that loading is complete (again)
        /// </summary>
        event Action<IConnection> Loaded;
    }
}
