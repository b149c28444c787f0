using System;
using System.Linq;

namespace Taltatia.RemoteAccess.App.Services
{
    /// <summary>
    /// Disposable, so it owns resources that must be released when it is no longer used.
    /// </summary>
    internal interface IRemoteLinkService : IDisposable
    {
        /// <summary>
        /// Tries to process URI parameters and invite user identified by them to requested firms remote connection.
        /// </summary>
        void Process();

        /// <summary>
        /// Saves URI generated from provided arg parameter
        /// </summary>
        /// <param name="args">command line arguments</param>
        void Start(string[] args);

        /// <summary>
        /// Checks if given arg parameter contains KRA custom URI
        /// </summary>
        /// <param name="args">command line arguments</param>
        bool CheckIfAlreadyHandled(string[] args);
    }
}
