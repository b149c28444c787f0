using Taltatia.RemoteAccess.App.ViewModels;
using System;

namespace Taltatia.RemoteAccess.App.Services.Dialogs.Factories
{
    /// <summary>
    /// Thin wrapper that keeps message view model creation in one place.
    /// </summary>
    internal class MessageFactory
    {
        public vmMessage Create(
            string message,
            Exception exception = null
        )
        {
            return new vmMessage(message, exception);
        }

        /// <summary>
        /// With a null or omitted second argument this overload and the Exception one are
        /// ambiguous, so callers must pass a typed value.
        /// </summary>
        public vmMessage Create(
            string message,
            string exceptionString = null
        )
        {
            return new vmMessage(message, exceptionString);
        }
    }
}
