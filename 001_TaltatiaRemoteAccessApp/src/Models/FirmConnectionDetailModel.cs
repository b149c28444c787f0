/*
 * An immutable record of one connection's details: every property must be given in the object
 * initializer and can't change afterwards. Empty returns a new placeholder on each read.
 */
using System;
using System.Security;

namespace Taltatia.RemoteAccess.App.Models;

public class FirmConnectionDetailModel
{
    public required long             IdLink { get; init; }
    public required ConnectionType   ConnectionType { get; init; }
    public required string           InternalNotice { get; init; }
    public required string           IpAddress { get; init; }
    public required string           Domain { get; init; }
    public required string           Username { get; init; }
    /// <summary>
    /// Held as a SecureString rather than a plain string; each Empty instance gets its own new,
    /// empty one.
    /// </summary>
    public required SecureString     Password { get; init; }
    public required string           ExeParams { get; init; }
    public required DateTime         ValidFrom { get; init; }
    public required DateTime         ValidUntil { get; init; }
    public required bool             NDA { get; init; }
    public required bool             Approve { get; init; }
    public required string           Text { get; init; }
    /// <summary>
    /// Nullable; Empty sets it to null through default.
    /// </summary>
    public required long?            RequestedConnectionID { get; init; }

    /// <summary>
    /// A getter rather than a stored instance, so each read takes its dates from the current clock
    /// and gets a separate SecureString. For example, read at noon on the first of a month with 31
    /// days, ValidUntil falls at noon on the 31st, thirty days later.
    /// </summary>
    public static FirmConnectionDetailModel Empty
    {
        get => new()
        {
            Approve     = false,
            ConnectionType     = Taltatia.RemoteAccess.App.ConnectionType.TALTATIA,
            Domain      = "",
            ExeParams   = "",
            IdLink      = -1,
            InternalNotice  = "",
            IpAddress   = "",
            NDA         = false,
            Password    = new SecureString(),
            RequestedConnectionID = default,
            ValidFrom   = DateTime.Now,
            ValidUntil  = DateTime.Now + TimeSpan.FromDays(30),
            Text        = "",
            Username    = ""
        };
    }
}
