using System;

namespace Taltatia.RemoteAccess.App
{
    /// <summary>
    /// Enum for display of data loading result.
    /// </summary>
    enum LoadingStatus
    {
        Loading,
        Loaded,
        /// <summary>
        /// Empty means loading finished with nothing to show, which differs from Loading.
        /// </summary>
        Empty
    }
}
