using System;

namespace Taltatia.RemoteAccess.App.ViewModels
{
    /// <summary>
    /// Lets a connection ask the UI to bring its tab or window to the front.
    /// </summary>
    internal interface ICanRequestFocus
    {
        /// <summary>
        /// Event thats notifies of connection request focus. 
        /// Usefull for example when main username of connection hovers we want to gain focus so user sees that
        /// username is for remote access to opened connection.
        /// </summary>
        event Action<IConnection> FocusRequested;
    }
}
