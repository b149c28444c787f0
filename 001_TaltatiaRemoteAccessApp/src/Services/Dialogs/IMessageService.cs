/*
 * Shows a message of a given MessageType and awaits a bool. The overloads differ in whether a
 * ModalStore is given and whether error detail comes as an Exception or as a string; one further
 * method shows the message in a window.
 */
using Taltatia.RemoteAccess.App.Stores;
using System;
using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.Services.Dialogs;

internal interface IMessageService
{
    public Task<bool> OpenAsync(ModalStore modalStore, string message, MessageType messageType, Exception exception = null);

    /// <summary>
    /// The string parameter has no default, so a call without error detail binds to the Exception
    /// overload, whose exception defaults to null.
    /// </summary>
    public Task<bool> OpenAsync(ModalStore modalStore, string message, MessageType messageType, string exceptionString);

    public Task<bool> OpenAsync(string message, MessageType messageType, Exception exception = null);

    public Task<bool> OpenAsync(string message, MessageType messageType, string exceptionString);

    Task<bool> OpenWindowAsync(string message, MessageType messageType, Exception exception = null);
}
