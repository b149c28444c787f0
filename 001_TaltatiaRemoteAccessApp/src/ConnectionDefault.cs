namespace Taltatia.RemoteAccess.App
{
    /// <summary>
    /// NO is zero, so an unset field of this type reads as NO.
    /// </summary>
    public enum ConnectionDefault
    {
        /// <summary>
        /// Do not allow to remote own desktop
        /// </summary>
        NO = 0,
        /// <summary>
        /// Open connection in Taltatia KSW manager
        /// </summary>
        TALTATIA = 10,
        /// <summary>
        /// Open connection in single purpose ksw process as app path is specified in connection record
        /// </summary>
        APP = 20
    }
}
