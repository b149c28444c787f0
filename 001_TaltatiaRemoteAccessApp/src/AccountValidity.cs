namespace Taltatia.RemoteAccess.App
{
    /// <summary>
    /// Values step by ten, ordered from least to most restrictive access.
    /// </summary>
    public enum AccountValidity
    {
        /// <summary>
        /// If access to this remote desktop each will be allowed to connect, do not inform firm
        /// </summary>
        Always = 10,
        /// <summary>
        /// If access to this remote desktop is allowed to connect, but firm will be informed next time
        /// </summary>
        NextAccess = 20,
        /// <summary>
        /// Always allowed to connect, inform firm and admins
        /// </summary>
        NeedToInform = 30,
        /// <summary>
        /// If access to this remote desktop is allowed side must confirm every single access
        /// </summary>
        NeedToConfirm = 40
    }
}
