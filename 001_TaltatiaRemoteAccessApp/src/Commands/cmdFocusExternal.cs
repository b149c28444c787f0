/*
 * Calls Focus on the vmExeExternalConnection passed as command parameter. Any other parameter,
 * including null, throws ArgumentException.
 */
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Commands
{
    /// <summary>
    /// Command to set focus on external connection
    /// </summary>
    internal class cmdFocusExternal : cmdBase
    {
        /// <inheritdoc/>
        public override void Execute(object parameter)
        {
            if (!(parameter is vmExeExternalConnection connection))
            {
                throw new ArgumentException($"{nameof(cmdFocusExternal)} requires CommandParameter of type {nameof(vmExeExternalConnection)}", nameof(parameter));
            }
            connection.Focus();
        }
    }
}
