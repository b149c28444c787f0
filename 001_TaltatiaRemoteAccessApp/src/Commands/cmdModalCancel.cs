/*
 * Closes the IDialog passed as command parameter, passing false to Close. Any other parameter,
 * including null, throws ArgumentException.
 */
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Commands
{
    /// <summary>
    /// Command to cancel modal edit
    /// </summary>
    class cmdModalCancel : cmdBase
    {
        /// <inheritdoc/>
        public override void Execute(object parameter)
        {
            if (!(parameter is IDialog dialog))
            {
                throw new ArgumentException($"{nameof(cmdModalCancel)} requires CommandParameter of type {nameof(IDialog)}", nameof(parameter));
            }

            dialog.Close(false);
        }
    }
}
