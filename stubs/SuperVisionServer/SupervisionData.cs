// A stand-in for the supervision server, for running the App and its tests on this machine.
using Newtonsoft.Json;

namespace SuperVisionServer;

/// <summary>
/// Everything the stand-in knows, kept in one JSON file: read at start, written after each change.
/// </summary>
public class SupervisionData
{
    public List<KswUser> Users { get; set; } = new();
    public List<Firm> Firms { get; set; } = new();

    public static SupervisionData Load(string path) =>
        JsonConvert.DeserializeObject<SupervisionData>(File.ReadAllText(path))
        ?? throw new InvalidDataException("Empty data file " + path);

    // Written to a temporary file first, so a failed write leaves the old file whole.
    public void Save(string path)
    {
        string temp = path + ".tmp";
        File.WriteAllText(temp, JsonConvert.SerializeObject(this, Formatting.Indented));
        File.Move(temp, path, true);
    }
}

public class KswUser
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string Password { get; set; } = "";
    // "DOMAIN\user", matched case-insensitively for a Windows-integrated login.
    public List<string> WindowsAccounts { get; set; } = new();
}

public class Firm
{
    public string FirmId { get; set; } = "";
    public string Name { get; set; } = "";
    public bool InNet { get; set; }
    public string Notice { get; set; } = "";
    public string Nda { get; set; } = "";
    public string AliteoId { get; set; } = "";
    public string Idta { get; set; } = "";
    public bool CanEdit { get; set; }
    // Ids of the KSW users who may see the firm.
    public List<string> Users { get; set; } = new();
    public List<Connection> Connections { get; set; } = new();
    public List<LoggedUser> History { get; set; } = new();
}

/// <summary>
/// One connection of a firm; the ints are the App's enums (ConnectionType, Target, AccessLevel,
/// ConnectionAccessibility, AccountValidity, ConnectionDefault).
/// </summary>
public class Connection
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
    public int Type { get; set; }
    public int Target { get; set; }
    public int AccessLevel { get; set; }
    public string AccessFor { get; set; } = "";
    public int Accessibility { get; set; }
    public int AccountValidity { get; set; }
    public string Contact { get; set; } = "";
    public string ExternalNotice { get; set; } = "";
    public string InternalNotice { get; set; } = "";
    public bool Reason { get; set; }
    public int DefaultType { get; set; }
    public string Ip { get; set; } = "";
    public string Domain { get; set; } = "";
    public string User { get; set; } = "";
    public string Password { get; set; } = "";
    public string Exe { get; set; } = "";
    public string Text { get; set; } = "";
    public DateTime? ValidFrom { get; set; }
    public DateTime? ValidUntil { get; set; }
    public long? RequestedId { get; set; }
    public long LinkId { get; set; } = -1;
    public bool Approve { get; set; }
}

/// <summary>
/// One line of a firm's logged-users history. Until is null while a LoginOK entry is open.
/// </summary>
public class LoggedUser
{
    public string UserName { get; set; } = "";
    public DateTime From { get; set; }
    public DateTime? Until { get; set; }
    // The connection's type name, e.g. "RDP".
    public string Type { get; set; } = "";
    // The App's Status name: LoginOK, LoginError, Logout, Test.
    public string Status { get; set; } = "";
    public bool Nda { get; set; }
    // The App's per-session connection id (a GUID), and the firm connection it used.
    public string ConnectionId { get; set; } = "";
    public long HesloId { get; set; }
    public string AssistanceNumber { get; set; } = "";
}
