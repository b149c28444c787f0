/*
 * A mutable record of a logged-in user's session; its strings start empty rather than null, and
 * its dates start at DateTime.MinValue.
 */
using System;

namespace Taltatia.RemoteAccess.App.Models;

public class LoggedUserModel
{
    public string   Username  { get; set; } = string.Empty;
    public string   ConnectionType       { get; set; } = string.Empty;
    public DateTime LoggedFrom    { get; set; }
    public DateTime LoggedUntil   { get; set; }
    public bool     NDA           { get; set; }
    public string   Status        { get; set; } = string.Empty;
}
