/*
 * Carries a message text and optional error details for display. The Exception overload also
 * stores the exception's ToString text, while the string overload leaves Exception null.
 */
using System;

namespace Taltatia.RemoteAccess.App.ViewModels
{
    internal class vmMessage : vmBase
    {
        //message
        public string Message { get; init; }
        //exception
        public Exception Exception { get; init; }
        public string ExceptionString { get; init; }
        public bool HasException
        {
            get
            {
                // False only when neither constructor supplied details, for example when a null
                // exception is passed to the first overload.
                return Exception != null || ExceptionString != null;
            }
        }

        public vmMessage(string message, Exception exception)
        {
            Message = message;
            Exception = exception;
            ExceptionString = exception != null ? exception.ToString() : null;
        }

        public vmMessage(string message, string exceptionString)
        {
            Message = message;
            ExceptionString = exceptionString;
        }
    }
}
